/*
 * Makes a clickable label open the info window of its apartment, and outlines the label while the
 * pointer hovers over it.
 */
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ApartmentLabel : SelectableBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public int apartment;

    protected override void OnClick(Vector3 pos)
    {
        // Searches the grandparent's children for an Apartment named "apartment_0" plus the
        // number. Example: apartment 3 gives "apartment_03" and 12 gives "apartment_012".
        var currentApartment = transform.parent.parent
            .GetComponentsInChildren<Apartment>().FirstOrDefault(a => a.name.Equals("apartment_0" + apartment));
        currentApartment.ShowInfo();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        OutlineSpriteRenderer.Select(gameObject);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        OutlineSpriteRenderer.Unselect(gameObject);
    }
}
