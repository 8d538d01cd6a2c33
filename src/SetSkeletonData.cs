/*
 * Quest step that swaps the skeleton data on Animation, then calls Reset to reinitialise it.
 */
using UnityEngine;

public class SetSkeletonData : QuestAction
{
	public SkeletonAnimation Animation;

	public SkeletonDataAsset Data;

	public override void Run()
	{
		Animation.skeletonDataAsset = Data;
		Animation.Reset();
	}
}
