/*
 * Quest step that asks Paramedic to start a blood test for each roomer whose data is not in
 * ExcludedNpcs.
 */
using System.Linq;
using UnityEngine;

public class StartBloodTest : QuestAction
{
	public NPCData[] ExcludedNpcs;

	public override void Run()
	{
		Apartment.GetAllRoomers().Where((Npc n) => !ExcludedNpcs.Contains(n.Data)).Modify(delegate(Npc n)
		{
			BehaviourSingleton<Paramedic>.instance.StartBloodTest(n);
		});
	}
}
