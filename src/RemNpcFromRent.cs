/*
 * Quest step that passes the Npc array to NPCRespawnController.RemFromList.
 */
using UnityEngine;

public class RemNpcFromRent : QuestAction
{
	public Npc[] Npc;

	public override void Run()
	{
		BehaviourSingleton<NPCRespawnController>.instance.RemFromList(Npc);
	}
}
