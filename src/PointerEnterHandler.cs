/*
 * Forwards pointer enter and exit to UnityEvents assigned in the inspector, but only when the
 * current input is not a gamepad.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class PointerEnterHandler : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	public UnityEvent m_EnterEvent;
	public UnityEvent m_ExitEvent;

	void Awake()
	{
		// Created when unassigned so Invoke never dereferences null.
		if (m_EnterEvent == null) m_EnterEvent = new UnityEvent();
		if (m_ExitEvent == null) m_ExitEvent = new UnityEvent();
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		if (!InputService.IsGamepad())
		{
			m_EnterEvent.Invoke();
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		if (!InputService.IsGamepad()) 
		{
			m_ExitEvent.Invoke();
		}
	}
}
