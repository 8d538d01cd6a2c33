/*
 * Quest step that assigns DialogId to the first NPC whose data equals NpcData. If none matches, it
 * logs the NPC name and the dialog id.
 */
using System.Linq;
using UnityEngine;

public class SetNpcDialog : QuestAction
{
	public NPCData NpcData;

	public string DialogId;

	public override void Run()
	{
		Npc npc = Npc.GetAllNpcs().FirstOrDefault((Npc n) => n.Data.Equals(NpcData));
		if (npc == null)
		{
			Debug.LogError("SetNpcDialog cannot find npc " + NpcData.name + ", dialogid " + DialogId);
		}
		else
		{
			npc.DialogId = DialogId;
		}
	}
}
