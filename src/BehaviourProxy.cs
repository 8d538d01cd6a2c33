/*
 * Forwards Unity's mouse and trigger messages on this object to delegates that other code assigns.
 * Another class can then react to clicks, hovers and collider overlaps without adding its own
 * MonoBehaviour. Each message does nothing when its delegate is unassigned.
 */
using System;
using UnityEngine;
/// <summary>
/// Proxy for scene objects with MonoBehaviours
/// </summary>
public class BehaviourProxy : MonoBehaviour
{
	#region PublicMembers

	public Action MouseUpAsButtonEvent;
	public Action MouseEnterEvent;
	public Action MouseExitEvent;
	public Action<Collider> TriggerEnterEvent;
	public Action<Collider> TriggerExitEvent;

	#endregion PublicMembers

	#region CachedCallbacks

	private void OnMouseUpAsButton()
	{
		if (MouseUpAsButtonEvent != null)
		{
			MouseUpAsButtonEvent();
		}
	}

	private void OnMouseEnter()
	{
		if (MouseEnterEvent != null)
		{
			MouseEnterEvent();
		}
	}

	private void OnMouseExit()
	{
		if (MouseExitEvent != null)
		{
			MouseExitEvent();
		}
	}

	private void OnTriggerEnter(Collider col)
	{
		if (TriggerEnterEvent != null)
		{
			TriggerEnterEvent(col);
		}
	}

	private void OnTriggerExit(Collider col)
	{
		if (TriggerExitEvent != null)
		{
			TriggerExitEvent(col);
		}
	}

	#endregion CachedCallbacks
}
