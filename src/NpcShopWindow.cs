/*
 * Shop window that lists an NPC's sale items and shows the name and description of the focused
 * item. Show binds the list to the NPC's SaleItems, and each row's Init receives that NPC. Rows
 * call OnSelect, which keeps a brief preview apart from a pinned selection through
 * HasSelectedItem. While the window is enabled, Update keeps the NPC paused, and OnDisable resumes
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

public class NpcShopWindow : MonoBehaviour
{
    public ListView m_Items;
    public Text m_Title;
    public Text m_NameText;
    public Text m_Descr;
    private Npc m_Npc;
    public WindowOutline m_WindowOutline;

    public bool HasSelectedItem { get; private set; }

    public Npc npc
    {
        get { return m_Npc; }
    }

    public void Show(Npc npc)
    {
        InventoryWindow.instance.InventoryToggle.isOn = true;
        gameObject.SetActive(true);
        GetComponent<CloseableWindow>().AddToStack();
        m_Title.text = npc.GetName();
        m_Items.Clear();
        m_Items.SetDataSource<NpcSaleItemView, InventoryItemBase>(npc.SaleItems.sourceList, (itemView, item) =>
        {
            itemView.Init(item, npc);
        }, false);
        m_NameText.text = string.Empty;
        m_Descr.text = string.Empty;
        m_Npc = npc;
        InventoryWindow.instance.ShowPrice();
        GuiManager.instance.FocusCenter(m_WindowOutline);
    }

    public void Close()
    {
        // Close returns at once when the window is already inactive, so the stack and GUI are not
        // closed twice.
        if (!gameObject.activeSelf)
        {
            return;
        }

        gameObject.SetActive(false);
        GetComponent<CloseableWindow>().RemoveFromStack();
        InventoryWindow.instance.HidePrice();
        GuiManager.instance.CloseMiddle();
    }

    public void OnSelect(InventoryItemBase item, bool brief = false)
    {
        if (item == null)
        {
            m_NameText.text = string.Empty;
            m_Descr.text = string.Empty;
        }
        else
        {
            m_NameText.text = item.Name;
            m_Descr.text = item.Description;
        }
        // A brief preview or a null item leaves nothing pinned, so hover previews can take over
        // again.
        HasSelectedItem = !brief && item != null;
    }

    private void OnDisable()
    {
        InventoryWindow.instance.InventoryToggle.isOn = false;
        m_Npc.Resume();
    }

    private void Update()
    {
        // The NPC is paused again every frame it is found unpaused, for as long as the window is
        // enabled.
        if (!m_Npc.IsPaused())
        {
            m_Npc.Pause();
        }
    }
}
