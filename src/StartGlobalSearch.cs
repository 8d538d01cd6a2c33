/*
 * Quest step that asks Police to start a global search.
 */
using UnityEngine;

public class StartGlobalSearch : QuestAction
{
	public override void Run()
	{
		BehaviourSingleton<Police>.instance.StartGlobalSearch();
	}
}
