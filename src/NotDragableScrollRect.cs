/*
 * A scroll view whose drag handlers do nothing, so pointer dragging never scrolls its content.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class NotDragableScrollRect : ScrollRect
{
	public override void OnBeginDrag(PointerEventData eventData)
	{
	}

	public override void OnDrag(PointerEventData eventData)
	{
	}

	public override void OnEndDrag(PointerEventData eventData)
	{
	}
}
