/*
 * Abstract bases for Yarn analysers: one inspects parse-tree nodes, the other takes a compiled
 * Program and reports its findings through GatherDiagnoses.
 */
using System.Collections;
using System.Collections.Generic;

namespace Yarn.Analysis
{
	// implementing abstract diagnostician base classes.

	internal abstract class ASTAnalyser
	{
		public abstract IEnumerable<Diagnosis> Diagnose (Parser.Node node);
	}

	internal abstract class CompiledProgramAnalyser
	{
		public abstract void Diagnose (Program program);

		public abstract IEnumerable<Diagnosis> GatherDiagnoses ();
	}

}
