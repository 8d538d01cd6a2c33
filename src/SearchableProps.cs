/*
 * A clickable prop that holds an inventory, can be searched, broken and repaired, and reports
 * these events to quests. It registers for saving on Awake, creates a hidden broken-state icon on
 * Start, and shows an outline and a magnifier cursor on hover. Saved state is the active flag,
 * broken flag, collider state and inventory.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SearchableProps : SelectableBehaviour, IPointerEnterHandler, IPointerExitHandler, SaveLoadHandler
{
    public PropsSettings m_Settings;

    [HideInInspector]
    public bool Broke = false;

    GameObject m_BrokeIcon = null;

    private Inventory<InventoryItemBase> m_Inventory = new Inventory<InventoryItemBase>();
    public Inventory<InventoryItemBase> Inventory
    {
        get { return m_Inventory; }
    }

    void Awake()
    {
        SaveLoadManager.Handle(this);
    }

    void Start()
    {
        if (m_BrokeIcon == null)
        {
            // The icon follows the child named gui_point if present, otherwise the prop itself.
            Transform point = transform.Find("gui_point");
            m_BrokeIcon = Instantiate<Image>(BalanceSingleton<GameSettings>.instance.m_BrokeIcon).gameObject;
            IconsLayer.instance.AddIcon(m_BrokeIcon.transform as RectTransform, point != null ? point : transform);
            m_BrokeIcon.SetActive(false);
        }
    }
    void OnDestroy()
    {
        if (IconsLayer.instance && m_BrokeIcon)
        {
            IconsLayer.instance.RemoveIcon(m_BrokeIcon.transform as RectTransform);
        }
    }
    void OnDisable()
    {
        // Disabling also repairs the prop, which fires the repair quest condition.
        Deselect();
        Repair();
    }
    public string GetName()
    {
        return m_Settings.m_ShopItem.m_Name;
    }

    public Apartment Apartment
    {
        // Looked up from the parents on each access; null outside an apartment.
        get { return GetComponentInParent<Apartment>(); }
    }

    public void Search()
    {
        if (Apartment != null)
        {
            if (!Apartment.AlwaysOpen)
            {
                // An occupied apartment (any bound non-animal NPC, or police) blocks the search
                // and revokes full access, so no quest fires and no inventory opens.
                if(Apartment.GetBoundedNpcs().Any(n=>n.Data.NpcKind != NPCData.NPCKind.Animal) || Apartment.PoliceHere)
                {
                    Apartment.FullAccess = false;
                    return;
                }
            }
            QuestManager.instance.InvokeCondition<SearchApartmentCondition>(Apartment, this);
        }

        // Props outside an apartment skip all quest conditions but still open the inventory.
        foreach (InventoryItemBase item in Inventory)
        {
            if (Apartment != null)
            {
                QuestManager.instance.InvokeCondition<FindObjectCondition>(Apartment, this, item);
            }
        }
        SceneGui.instance.ShowPropsInventoty(this);
    }

    public void DoBroke()
    {
        // Only a prop in an apartment with roomers can break.
        if (Apartment != null && Apartment.roomers.Length > 0)
        {
            Broke = true;
            m_BrokeIcon.SetActive(true);
        }
    }

    public bool TryToBroke()
    {
        // Returns true if the prop was already broken or has just broken, and false when there is
        // no apartment or no roomers.
        if (Broke)
            return true;

        if (Apartment == null || Apartment.roomers.Length == 0)
        {
            return false;
        }

        m_BrokeIcon.SetActive(true);
        Broke = true;

        return Broke;
    }

    public void Repair()
    {
        if (Broke)
        {
            Broke = false;
            if (m_BrokeIcon != null)
            {
                m_BrokeIcon.SetActive(false);
            }
            // The null checks let Repair run from OnDisable even when the icon or the quest
            // manager is absent.
            if (QuestManager.instance != null)
            {
                QuestManager.instance.InvokeCondition<RepairPropsCondition>(Apartment, this, -1);
            }
        }
    }
    void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
    {
        OutlineSpriteRenderer.Select(gameObject);
        GameCursors.instance.SetCursor(GameCursors.Types.Magnifier);
    }

    void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
    {
        OutlineSpriteRenderer.Unselect(gameObject);
        GameCursors.instance.SetCursor(GameCursors.Types.Default);
    }

    void SaveLoadHandler.OnSave(Queue<object> data)
    {
        // OnLoad dequeues these values in the same order, so the two methods must change together.
        data.Enqueue(gameObject.activeSelf);
        data.Enqueue(Broke);
        data.Enqueue(GetComponent<Collider>().enabled);

        Inventory.OnSave(data);
    }


    void SaveLoadHandler.OnLoad(Queue<object> data)
    {
        gameObject.SetActive((bool)data.Dequeue());
        Broke = (bool)data.Dequeue();
        if (m_BrokeIcon != null)
            m_BrokeIcon.SetActive(Broke);

        GetComponent<Collider>().enabled = (bool)data.Dequeue();

        Inventory.OnLoad(data);
    }

    string SaveLoadHandler.HandlerID()
    {
        return SaveLoadManager.GetUID(gameObject);
    }
}
