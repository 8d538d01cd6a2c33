/*
 * Moves the shared FollowAnchor to anchor Index whenever the Animator enters this state;
 * FollowAnchor.instance must already be set.
 */
using System;
using UnityEngine;

public class FollowAnchorChanger : StateMachineBehaviour
{
	public int Index = 0;

	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		FollowAnchor.instance.Current(Index);
	}
}
