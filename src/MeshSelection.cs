/*
 * Outlines this object while the pointer is over it, and removes the outline when the pointer
 * leaves or the component is disabled, so none lingers.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Linq;

public class MeshSelection : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
    {
        OutlineSpriteRenderer.Select(gameObject);
    }

    void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
    {
        OutlineSpriteRenderer.Unselect(gameObject);
    }

    void OnDisable()
    {
        OutlineSpriteRenderer.Unselect(gameObject);
    }
}
