/*
 * On state exit, sets the InventoryWindow toggle on the animator's object to match the animator's
 * visible flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnOffToggle : StateMachineBehaviour
{
	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		InventoryWindow window = animator.transform.GetComponent<InventoryWindow>();
		window.InventoryToggle.isOn = animator.GetBool("visible");
	}
}
