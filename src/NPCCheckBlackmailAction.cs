/*
 * Builds the callback an NPC runs when it handles a blackmail note. The note is hidden first. A
 * wrong blackmail is reported and removed at once, and the NPC moves on to NextAction. A correct
 * one makes the NPC perform PaidAction carrying PayItem. The note is removed, the report checked
 * and SendBlackmailCondition raised only after that action ends.
 */
using UnityEngine;
using UnityEngine.Events;

public class NPCCheckBlackmailAction : NPCAction
{
	public NPCAction PaidAction;

	[HideInInspector]
	public bool CorrectBlackmail;

	[HideInInspector]
	public InventoryItem PayItem;

	public override UnityAction SetupAction(Npc _npc)
	{
		return delegate
		{
			_npc.apartment.HideBlackmail();
			if (!CorrectBlackmail)
			{
				BehaviourSingleton<ReportChecker>.instance.CheckBlackmail(_npc, CorrectBlackmail, false);
				_npc.apartment.RemoveBlackmail(_npc, false);
			}
			if (CorrectBlackmail)
			{
				NPCAction paidAction = Misc.InstantiateWithUniqueName(PaidAction);
				paidAction.CraftedItems = new[] { PayItem };
				_npc.ForceApplyAction(paidAction, null, null, delegate
				{
					_npc.apartment.RemoveBlackmail(_npc, false);
					BehaviourSingleton<ReportChecker>.instance.CheckBlackmail(_npc, CorrectBlackmail, false);
					BehaviourSingleton<QuestManager>.instance.InvokeCondition<SendBlackmailCondition>(_npc);
				});
			}
			else if (NextAction)
			{
				_npc.ForceApplyAction(NextAction);
			}
		};
	}
}
