/*
 * Quest step that finds the first NPC whose data equals Data and asks Police to beat or kick it,
 * as Anim selects. If no NPC matches, it only logs.
 */
using System.Linq;
using UnityEngine;

public class PenaltyNpc : QuestAction
{
	public enum PenaltyAnim
	{
		Beat,
		Kick
	}

	public readonly NPCData Data;

	public readonly PenaltyAnim Anim;

	public override void Run()
	{
		Npc npc = Npc.GetAllNpcs().FirstOrDefault((Npc n) => n.Data.Equals(Data));
		if (npc)
		{
			switch (Anim)
			{
			case PenaltyAnim.Beat:
				BehaviourSingleton<Police>.instance.StartPenalty(npc);
				break;
			case PenaltyAnim.Kick:
				BehaviourSingleton<Police>.instance.StartPenaltyKick(npc);
				break;
			}
		}
		else
		{
			Debug.Log("Action PenaltyNpc cannot find npc " + Data.name);
		}
	}
}
