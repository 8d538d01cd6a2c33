/*
 * Outlines its GameObject while the pointer hovers over it or while InteractionArea selects it,
 * and removes the outline when the component is disabled so no highlight is left behind.
 */
using UnityEngine.EventSystems;

public class SelectableBehaviour : BaseBehaviour, IPointerEnterHandler, IPointerExitHandler
{

    void IPointerEnterHandler.OnPointerEnter (PointerEventData eventData)
    {
        OutlineSpriteRenderer.Select(gameObject);
    }

    void IPointerExitHandler.OnPointerExit (PointerEventData eventData)
    {
        OutlineSpriteRenderer.Unselect(gameObject);
    }

    private void OnDisable ()
    {
        OutlineSpriteRenderer.Unselect(gameObject);
    }

    public void Select()
    {
        OutlineSpriteRenderer.Select(gameObject);
    }

    public void Deselect()
    {
        OutlineSpriteRenderer.Unselect(gameObject);
    }
}
