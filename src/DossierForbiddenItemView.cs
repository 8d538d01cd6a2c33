/*
 * Draggable dossier entry for a single DossierItem, shown with the action's bubble icon or the
 * item's icon. It can be dropped onto a DropHandler in another window, by dragging or by a gamepad
 * click. When that handler accepts the drop, the item is removed from its DossierView.
 */
using UnityEngine.EventSystems;
using System.Linq;
using UnityEngine;

public class DossierForbiddenItemView : DraggableDossierView<DossierItem>
{
    public ToolTip m_Tooltip;

    private bool m_Interactable;

    /// <summary>
    /// The action takes priority: when one is set, both icon and tooltip come from it, otherwise
    /// from Item. With disableInteract, the object is deactivated, its GamepadSelectable and Button
    /// are disabled and it is reactivated, and CanDrag then reports false.
    /// </summary>
    public void Init(DossierItem item, bool disableInteract = false)
    {
        this.item = item;
        m_Image.sprite = item.Action ? item.Action.GetBubbleIcon() : item.Item.icon;
        m_Tooltip.text = LC.T(item.Action ? item.Action.Name : item.Item.Name);
        
        m_Interactable = !disableInteract;
        if (disableInteract)
        {
            gameObject.SetActive(false);
            GetComponent<GamepadSelectable>().enabled = false;
            GetComponent<UnityEngine.UI.Button>().enabled = false;
            gameObject.SetActive(true);
        }
    }

    private void Update()
    {
        // Pulses once on the first display, then clears the flag on the item.
        if (item.first_look)
        {
            item.first_look = false;
            this.PulseImage();
        }
    }

    protected override bool CanDrag()
    {
        return m_Interactable;
    }

    /// <summary>
    /// Gamepad only: drops the item into the first open window tagged Blackmail or Raport, and
    /// removes it from the dossier if the drop is accepted.
    /// </summary>
    public void OnClick()
    {
        if (!InputService.IsGamepad())
        {
            return;
        }
        
        var tags = new[]
        {
            "Blackmail", 
            "Raport"
        };

        var window = BehaviourSingleton<CloseableWindowsStack>.instance.GetAllWindows().FirstOrDefault(w => 
            tags.Any(t => w.CompareTag(t)));
        var dossier = GetComponentInParent<DossierView>();

        if (window != null && dossier != null)
        {
            var handler = window.GetComponent<DropHandler<DossierItem>>();
            if (handler.Drop(item))
            {
                dossier.RemoveItem(item);
            }
        }
    }

    protected override void OnEndDrag(PointerEventData eventData)
    {
        var raycast = eventData.pointerCurrentRaycast;
        if (raycast.gameObject != null)
        {
            var dropHandler = eventData.pointerCurrentRaycast.gameObject.GetComponentInParent<DropHandler<DossierItem>>();

            if (dropHandler != null)
            {
                // Released over its own container, Drop receives null rather than the item.
                if (dropHandler.Equals(GetComponentInParent<DropHandler<DossierItem>>()))
                {
                    dropHandler.Drop(null);
                }
                else
                {
                    var dropped = dropHandler.Drop(item);       
                    var dossier = GetComponentInParent<DossierView>();
                    if (dossier != null && dropped)
                    {
                        // Removes DropHandler's static draggingItem rather than this view's item.
                        dossier.RemoveItem(DropHandler<DossierItem>.draggingItem);
                    }
                }
            }
        }
    }

    protected override void OnDrag(PointerEventData eventData)
    {
    }

    protected override void OnBeginDrag(PointerEventData eventData)
    {
    }
}
