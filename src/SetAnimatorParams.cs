/*
 * Quest step that sets Animator parameters from the string values in Params, converting each value
 * by the parameter's type.
 */
using System.Collections.Generic;
using UnityEngine;

public class SetAnimatorParams : QuestAction
{
	public Animator Animator;

	public Dictionary<string, string> Params;

	public override void Run()
	{
		// Keys with no matching parameter are ignored, and a trigger ignores its value. Bool and
		// Int parsing throw FormatException on bad text. Float uses the invariant culture, so 0.5
		// needs a dot.
		Animator.parameters.Modify(delegate(AnimatorControllerParameter p)
		{
			if (Params.ContainsKey(p.name))
			{
				string value = Params[p.name];
				switch (p.type)
				{
				case AnimatorControllerParameterType.Trigger:
					Animator.SetTrigger(p.name);
					break;
				case AnimatorControllerParameterType.Bool:
					Animator.SetBool(p.name, bool.Parse(value));
					break;
				case AnimatorControllerParameterType.Int:
					Animator.SetInteger(p.name, int.Parse(value));
					break;
				case AnimatorControllerParameterType.Float:
					Animator.SetFloat(p.name, float.Parse(value, System.Globalization.CultureInfo.InvariantCulture));
					break;
				}
			}
		});
	}
}
