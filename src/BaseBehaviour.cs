/*
 * Turns a left-button press and release that stay within the event system's drag threshold into an
 * OnClick call with the world point the press raycast hit.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class BaseBehaviour : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	/// <summary>
	/// This empty handler is still needed, because the event system sends pointer-up only to an
	/// object that handled pointer-down.
	/// </summary>
	void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
	{

	}

	void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
	{
		if(eventData.button == PointerEventData.InputButton.Left
			&& Vector2.Distance(eventData.position,eventData.pressPosition) < EventSystem.current.pixelDragThreshold)
		{
			OnClick(eventData.pointerPressRaycast.worldPosition);
		}
	}

	protected virtual void OnClick(Vector3 pos)
	{

	}
		
}
