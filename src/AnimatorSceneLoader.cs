/*
 * When an Animator state is entered, loads the scene named by SceneId directly. If SceneId is
 * empty, the current chapter settings load the scene for SceneType asynchronously.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AnimatorSceneLoader : StateMachineBehaviour
{
	public String SceneId;
	public ChapterSettings.SceneTypes SceneType;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (!string.IsNullOrEmpty(SceneId))
		{
			SceneManager.LoadScene(SceneId);
		} else
		{
			BalanceSingleton<ChaptersSettings>.instance.CurrentSettings.LoadSceneAsync(SceneType);
		}
	}
}
