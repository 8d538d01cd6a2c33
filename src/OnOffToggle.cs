using UnityEngine;
using UnityEngine.UI;

public class OnOffToggle : StateMachineBehaviour
{
	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		InventoryWindow component = animator.transform.GetComponent<InventoryWindow>();
		component.InventoryToggle.isOn = animator.GetBool("visible");
	}
}
