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
				NPCAction nPCAction = Misc.InstantiateWithUniqueName(PaidAction);
				nPCAction.CraftedItems = new InventoryItem[1] { PayItem };
				_npc.ForceApplyAction(nPCAction, null, null, delegate
				{
					_npc.apartment.RemoveBlackmail(_npc, false);
					BehaviourSingleton<ReportChecker>.instance.CheckBlackmail(_npc, CorrectBlackmail, false);
					BehaviourSingleton<QuestManager>.instance.InvokeCondition<SendBlackmailCondition>(new object[1] { _npc });
				});
			}
			else if ((bool)NextAction)
			{
				_npc.ForceApplyAction(NextAction);
			}
		};
	}
}
