/*
 * Draggable dossier entry for one DossierInterest, using the item's icon or else the action's
 * bubble icon, with the interest description as its tooltip. Once the interest is used in a
 * characteristic, the entry is greyed, stamped and no longer draggable. Drops, whether by dragging
 * or by a gamepad click into the Characteristics window, never remove it from the dossier.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Linq;

public class DossierInterestView : DraggableDossierView<DossierInterest>
{
    public ToolTip m_Tooltip;
    public GameObject Stamp;
    private DossierInterest m_Interest;

    private bool m_Interactable;

    public void Init(DossierInterest interest, bool disableInteract = false)
    {
        m_Interest = interest;
        m_Image.sprite = interest.item != null ? interest.item.icon : interest.action.GetBubbleIcon();
        m_Tooltip.text = interest.interest.Desription;
        
        m_Interactable = !disableInteract;
        if (disableInteract)
        {
            gameObject.SetActive(false);
            GetComponent<GamepadSelectable>().enabled = false;
            GetComponent<UnityEngine.UI.Button>().enabled = false;
            gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Pulses once on first display. The greyed state is applied while usedInCharacteristic is set
    /// and is never reset here.
    /// </summary>
    void Update()
    {
        if (m_Interest.first_look)
        {
            m_Interest.first_look = false;
            this.PulseImage();
        }

        if (m_Interest.usedInCharacteristic)
        {
            // Color.gray has alpha 1, so the image ends up with alpha 0.6.
            var color = Color.gray;
            color.a *= 0.6f;
            m_Image.color = color;
            Stamp.SetActive(true);
        }
    }

    protected override bool CanDrag()
    {
        return m_Interactable && !m_Interest.usedInCharacteristic;
    }

    protected override void OnBeginDrag(PointerEventData eventData)
    {
        
    }

    protected override void OnDrag(PointerEventData eventData)
    {
    }

    /// <summary>
    /// Gamepad only: hands the interest to the first open window tagged Characteristics.
    /// </summary>
    public void OnClick()
    {
        if (!InputService.IsGamepad())
        {
            return;
        }
        
        var tags = new[]
        {
            "Characteristics"
        };

        var window = BehaviourSingleton<CloseableWindowsStack>.instance.GetAllWindows().FirstOrDefault(w => 
            tags.Any(t => w.CompareTag(t)));

        if (window != null)
        {
            var handler = window.GetComponent<DropHandler<DossierInterest>>();
            handler.Drop(m_Interest);
        }

    }

    protected override void OnEndDrag(PointerEventData eventData)
    {
        var raycast = eventData.pointerCurrentRaycast;
        if (raycast.gameObject != null)
        {
            var dropHandler = eventData.pointerCurrentRaycast.gameObject.GetComponentInParent<DropHandler<DossierInterest>>();
            
            if (dropHandler != null)
            {
                // Released over its own container, Drop receives null; any other handler receives
                // the interest.
                if (dropHandler.Equals(GetComponentInParent<DropHandler<DossierInterest>>()))
                {
                    dropHandler.Drop(null);
                }
                else
                {
                    dropHandler.Drop(m_Interest);
                }
            }
        }
    }
}
