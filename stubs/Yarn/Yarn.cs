// Stand-in for Yarn Spinner's core types: lines, options, commands, values and the loaded program.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Yarn
{
    public class Line { public string text; }
    public class Command { public string text; }
    public class Options { public IList<string> options; }
    public delegate void OptionChooser(int selectedOptionIndex);

    public class Value
    {
        public static readonly Value NULL = new Value(null);
        readonly object m_Value;
        public Value(object value) { m_Value = value; }
        public string AsString => m_Value is float f ? f.ToString(CultureInfo.InvariantCulture) : m_Value?.ToString() ?? "null";
    }

    /// <summary>The nodes of all added scripts, by title.</summary>
    public class Program
    {
        internal readonly Dictionary<string, Parser.Node> nodes = new Dictionary<string, Parser.Node>();

        // Yarn 1 text: header lines ("title: Name", others ignored), "---", body lines, "===".
        // A title seen again replaces its node, so adding a script twice changes nothing.
        internal void Add(string source)
        {
            Parser.Node node = null;
            bool inBody = false;
            foreach (var raw in source.Replace("\r", "").Split('\n'))
            {
                string line = raw.Trim();
                if (inBody)
                {
                    if (line == "===") { inBody = false; if (node.name != null) nodes[node.name] = node; node = null; }
                    else node.lines.Add(line);
                }
                else if (line == "---") { node = node ?? new Parser.Node(); inBody = true; }
                else if (line.StartsWith("title:", StringComparison.Ordinal)) (node = node ?? new Parser.Node()).name = line.Substring(6).Trim();
            }
        }
    }

    namespace Parser
    {
        public class Node
        {
            public string name;
            public readonly List<string> lines = new List<string>();
        }
    }

    namespace Analysis
    {
        // Named by the project's analyser bases; nothing produces diagnoses.
        public class Diagnosis { }
    }
}
