/*
 * Forwards state enter and exit, tagged with Id, to the AnimatorCallbacks events. Those events
 * live on the same object as the Animator running this state.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AnimatorStateCallback : StateMachineBehaviour
{
	public string Id;
	
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.GetComponent<AnimatorCallbacks>().StateEnterEvent.Invoke(Id);
	}
	
	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.GetComponent<AnimatorCallbacks>().StateExitEvent.Invoke(Id);
	}
}
