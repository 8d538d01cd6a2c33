/*
 * Quest step that forces Action on the first NPC whose data equals NpcData, or logs an error if
 * there is none.
 */
using System.Linq;
using UnityEngine;

public class SetNpcAction : QuestAction
{
	public NPCData NpcData;

	public NPCAction Action;

	public override void Run()
	{
		Npc npc = Npc.GetAllNpcs().FirstOrDefault((Npc n) => n.Data.Equals(NpcData));
		if (npc)
		{
			npc.ForceApplyAction(Action);
		}
		else
		{
			Debug.LogError("SetNpcAction: can't find NPC " + NpcData.name);
		}
	}
}
