/*
 * Quest step that forces Action on NPCs that are Settlers, have an apartment or current apartment,
 * are tagged NPC and are not in ExcludedNpcs. A null ExcludedNpcs excludes none.
 */
using System.Linq;
using UnityEngine;

public class SetGlobalAction : QuestAction
{
	public NPCAction Action;

	public NPCData[] ExcludedNpcs;

	public override void Run()
	{
		Npc.GetAllNpcs().Modify(delegate(Npc n)
		{
			if (n.Settler && (n.apartment || n.CurrentApatment) && n.CompareTag("NPC") && (ExcludedNpcs == null || !ExcludedNpcs.Contains(n.Data)))
			{
				n.ForceApplyAction(Action);
			}
		});
	}
}
