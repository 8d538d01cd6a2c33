/*
 * Holds two string events. AnimatorStateCallback raises them with its Id on state enter and exit.
 */
using UnityEngine;
using UnityEngine.Events;


[RequireComponent(typeof(Animator))]
public class AnimatorCallbacks : FullInspector.BaseBehavior
{
	public UnityEvent<string> StateEnterEvent;
	public UnityEvent<string> StateExitEvent;
	
	void Start()
	{

	}
	
	void Update()
	{
	}
}
