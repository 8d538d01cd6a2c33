/*
 * Base for dossier entries dragged with the left mouse button. On begin drag it creates an Image
 * copy of m_Image's sprite under the nearest parent Canvas and moves it with the mouse. Meanwhile
 * it publishes item through DropHandler<T>.draggingItem, which is reset to default when the drag
 * ends. Subclasses decide through CanDrag whether dragging is allowed and react in the three
 * protected hooks. Every drag copy is also kept in a static list, so any cleanup removes leftovers
 * from other views.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public abstract class DraggableDossierView<T> : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPulseImage
{
	public Image m_Image;

	/// <summary>
	/// Static, so one list is shared by all views with the same T.
	/// </summary>
	static List<GameObject> draggedObjects = new List<GameObject>();
	GameObject m_DragObject;

	public T item { get; protected set; }

	protected abstract void OnBeginDrag(PointerEventData eventData);
	protected abstract void OnDrag(PointerEventData eventData);
	protected abstract void OnEndDrag(PointerEventData eventData);
	protected abstract bool CanDrag();

	void IEndDragHandler.OnEndDrag(PointerEventData eventData)
	{
		if (!CanDrag() || eventData.button != PointerEventData.InputButton.Left)
			return;

		OnEndDrag(eventData);
		DestroyImage();

		DropHandler<T>.draggingItem = default(T);
	}

	void IDragHandler.OnDrag(PointerEventData eventData)
	{
		// Releasing the button without an end-drag event still removes the drag copy.
		if (!Input.GetKey(KeyCode.Mouse0))
		{
			DestroyImage();
			return;
		}

		if (!m_DragObject || !CanDrag() || eventData.button != PointerEventData.InputButton.Left)
			return;

		m_DragObject.transform.position = Input.mousePosition;
		OnDrag(eventData);
	}

	void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
	{
		// A drag copy that still exists means a drag is already running, so a second begin is
		// ignored.
		if (m_DragObject || !CanDrag() || eventData.button != PointerEventData.InputButton.Left)
			return;

		DestroyImage();
		m_DragObject = new GameObject();
		draggedObjects.Add(m_DragObject);

		Image image = m_DragObject.AddComponent<Image>();
		image.sprite = m_Image.sprite;
		// With raycastTarget off, the copy doesn't block the UI under the cursor, so the drop
		// target can still get the drop.
		image.raycastTarget = false;

		m_DragObject.transform.SetParent(GetComponentInParent<Canvas>().transform, false);
		m_DragObject.transform.localScale = Vector3.one;
		m_DragObject.transform.SetAsLastSibling();
		image.SetNativeSize();

		DropHandler<T>.draggingItem = item;
		OnBeginDrag(eventData);
	}

	MonoBehaviour IPulseImage.GetObject()
	{
		return this;
	}

	Image IPulseImage.GetImage()
	{
		return m_Image;
	}

	void DestroyImage()
	{
		if (m_DragObject != null)
		{
			// Deactivating first hides the object at once, because Destroy takes effect only at
			// the end of the frame.
			m_DragObject.SetActive(false);
			Destroy(m_DragObject);
			m_DragObject = null;
		}

		draggedObjects.ForEach((o) => {
			if (o)
			{
				o.SetActive(false);
				Destroy(o);
			}
		});
		draggedObjects.Clear();
	}

	void OnDisable()
	{
		DestroyImage();
	}
}
