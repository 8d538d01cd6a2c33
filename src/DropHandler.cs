/*
 * Base for drop targets of item type T. The static draggingItem is shared by every target of the
 * same T. Each frame, Update tracks whether the mouse is over m_Collider, and it calls OnDragEnter
 * or OnDragExit only on a change and only for an item that CanDrop accepts. Drop applies OnDrop
 * when the item is allowed, always calls OnDragExit, and returns whether the item was taken.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class DropHandler<T> : BaseBehaviour
{
	public Collider2D m_Collider;
	
	protected abstract void OnDrop(T item);
	protected abstract bool CanDrop(T item);

	bool m_OverlapMouse;

    public static T draggingItem;
	public bool Drop(T item)
	{
		var drop = false;
		if(item != null && CanDrop(item))
		{
			OnDrop(item);
            drop = true;
		}
		OnDragExit();
        return drop;
	}

	protected virtual void OnDragEnter()
	{

	}

	protected virtual void OnDragExit()
	{

	}
	void Update()
	{
		if (m_Collider != null)
		{
			if (m_Collider.OverlapPoint(Input.mousePosition))
			{
				if (!m_OverlapMouse)
				{
					m_OverlapMouse = true;
					if (draggingItem != null && CanDrop(draggingItem))
					{
						OnDragEnter();
					}
				}
			}
			else
			{
				if (m_OverlapMouse)
				{
					m_OverlapMouse = false;
					if (draggingItem != null && CanDrop(draggingItem))
					{
						OnDragExit();
					}
				}
			}
		}
	}
}
