/*
 * Runs furniture placement: the item picked in the shop becomes a collider-less cursor copy, only
 * matching free cells are enabled, and the game pauses while cells are shown. Cells report back
 * through ItemInstalled, which restores the copy's colliders and hides the cells. ClearItem and
 * SwitchCells destroy an unplaced copy. InstallToFreeCell skips the cursor and lets an NPC install
 * into the first fitting cell of an apartment.
 */
using FullInspector;
using UnityEngine;

public class FurnitureController : MonoBehaviour {

    public ShopWindow ShopWindow;

    private FurnitureCell[] m_Cells;
    private bool m_Show = false;
    private ShopItem m_ShopItem = null;
    private Transform m_CursorItem = null;

    private float m_TimeScale;

    /// <summary>
    /// Set in Start, so it is null before the first frame.
    /// </summary>
    public static FurnitureController instance { get; private set; }
    public void InstallItem(ShopItem _item)
    {
        m_ShopItem = _item;
        m_CursorItem = Instantiate(_item.m_Prefab).transform;

        // Includes inactive children; these colliders stay off until ItemInstalled turns them back
        // on.
        Collider[] colliders = m_CursorItem.GetComponentsInChildren<Collider>(true);
        for (int i = 0; i < colliders.Length; i++)
        {
            colliders[i].enabled = false;
        }

        foreach (FurnitureCell cell in m_Cells)
        {
            cell.Enable(false);
            cell.ShowButtons(false);
            // A cell qualifies when its size matches, it is empty and installable, and no NPC is
            // using its current item.
            if (cell.ItemSize == m_ShopItem.m_Size && cell.IsEmpy() && cell.CanInstall() && NobodyUseIt(cell.Item))
            {
                cell.Enable(true);
            }
        }
        foreach (var appartment in GetComponentsInChildren<Apartment>()) {
        }
    }
    public void ItemInstalled()
    {
        var colliders = m_CursorItem.GetComponentsInChildren<Collider>(true);
        for (int i = 0; i < colliders.Length; i++) {
            colliders[i].enabled = true;
        }
        // References are dropped without destroying the copy, so the instance remains in the
        // scene.
        m_ShopItem = null;
        m_CursorItem = null;
        ShowCells(false);
    }
    public bool CanInstall(ShopItem shopItem, Apartment apartment)
    {
        foreach (FurnitureCell cell in m_Cells) {
            if (cell.ItemSize == shopItem.m_Size && cell.IsEmpy() && cell.CanInstall() && cell.apartmet.Equals(apartment)) {
                return true;
            }
        }
        return false;
    }
    void Clear()
    {
        m_ShopItem = null;
        if (m_CursorItem) {
            Destroy(m_CursorItem.gameObject);
        }
        m_CursorItem = null;
    }
    public void ClearItem()
    {
        Clear();
        ShowCells(false);
    }
    public Transform GetCursorItem()
    {
        return m_CursorItem;
    }
    public ShopItem GetShopItem()
    {
        return m_ShopItem;
    }

    void Start()
    {
        instance = this;
        m_Cells = GetComponentsInChildren<FurnitureCell>(true);
        foreach (FurnitureCell cell in m_Cells)
        {
            cell.ShopButton.onClick.AddListener(() => {
                ShopWindow.ShowFCell(cell);
            });
        }
    }

    /// <summary>
    /// A null item counts as free. Otherwise, any NPC below this object that targets the item or a
    /// direct child of it marks the item as in use.
    /// </summary>
    bool NobodyUseIt(Transform _item)
    {
        if(_item == null)
        {
            return true;
        }
        Npc[] npcs = GetComponentsInChildren<Npc>();
        foreach(Npc npc in npcs)
        {
            if(npc.Target!= null)
            {
                if(npc.Target == _item || npc.Target.parent == _item)
                {
                    return false;
                }
            }
        }
        return true;
    }

    void Update()
    {
    }
    public void SwitchCells(bool on)
    {
        Clear();
        m_Show = on;
        ShowCells(m_Show);
    }
    public void InstallToFreeCell(ShopItem item, Apartment apartment)
    {
        m_ShopItem = item;
        foreach (FurnitureCell cell in m_Cells) {
            cell.Enable(false);
            cell.ShowButtons(false);
            // Only the first fitting cell in the apartment is used; cells after it keep their
            // state.
            if (cell.ItemSize == m_ShopItem.m_Size && cell.IsEmpy() && cell.CanInstall() && cell.apartmet.Equals(apartment)) {
                cell.InstallByNpc(m_ShopItem);
                break;
            }
        }
    }
    void ShowCells(bool _show)
    {
        foreach (FurnitureCell cell in m_Cells)
        {
            if (NobodyUseIt(cell.Item) && cell.CanInstall())
            {
                cell.Enable(_show);
                cell.ShowButtons(_show);
            }
        }

        // Remembers the last nonzero time scale so that repeated shows don't overwrite it with 0.
        // Example: at scale 2, showing sets 0 and hiding restores 2.
        if(Time.timeScale != 0)
        {
            m_TimeScale = Time.timeScale;
        }
        Time.timeScale = _show ? 0 : m_TimeScale;

        m_Show = _show;
        foreach (var appartment in GetComponentsInChildren<Apartment>()) {
        }
    }
}
