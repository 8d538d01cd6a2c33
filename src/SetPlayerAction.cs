/*
 * Quest step that applies Action to the player singleton.
 */
using UnityEngine;

public class SetPlayerAction : QuestAction
{
	public PlayerAction Action;

	public override void Run()
	{
		BehaviourSingleton<Player>.instance.ApplyAction(Action);
	}
}
