/*
 * When an Animator state is entered, unlocks an achievement. A non-empty OverriddenIds replaces
 * AchievementId and is indexed by the current game mode.
 */
using System;
using UnityEngine;

public class AnimatorAchievement : StateMachineBehaviour
{
	public String AchievementId;
	public String[] OverriddenIds;
	
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (OverriddenIds == null || OverriddenIds.Length == 0)
		{
			ServicesController.UnlockAchievement(AchievementId);
		} else
		{
			ServicesController.UnlockAchievement(OverriddenIds[BalanceSingleton<GameSettings>.instance.CURRENT_MODE]);	
		}
	}
}
