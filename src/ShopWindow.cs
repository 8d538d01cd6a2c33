/*
 * Builds one ShopCell per configured shop item the first time the window is enabled, then
 * refreshes every cell on each later enable. Show and Close control visibility through GuiManager
 * focus and the CloseableWindow stack. The cells call ShowDescription to fill the shared preview,
 * name and description panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(( typeof( CloseableWindow ) ))]
public class ShopWindow : MonoBehaviour {

    public ListView m_ItemsList;
    public GameObject m_CellPrefab;
    public RawImage m_Preview;
    public Text m_NameText;
    public Text m_DescriptionText;
    public WindowOutline m_WindowOutline;

    List<ShopCell> m_Cells;

    public bool Shown { get; set; }
    public bool HasSelectedItem { get; private set; }

    void OnEnable() {
        // Cells are built only once; later enables reuse them and just refresh prices and
        // affordability.
        if (m_Cells == null)
        {
            m_Cells = new List<ShopCell>();
            FillList(m_ItemsList, BalanceSingleton<GameSettings>.instance.m_ShopItems.Items);
        }

        UpdateState();
    }

    void FillList(ListView list, InventoryItemBase[] items)
    {
        if (items != null)
        {
            foreach (var item in items)
            {
                var go = Instantiate(m_CellPrefab);
                // Passing false keeps the prefab's local layout instead of its world position.
                go.transform.SetParent(list.transform, false);
                var cell = go.GetComponent<ShopCell>();
                cell.m_Item = item;
                m_Cells.Add(cell);
                // The window's group is set here, though ShopCell.Start later assigns both toggles
                // to the SceneGui group.
                ToggleGroup group = GetComponent<ToggleGroup>();
                cell.m_SelectButton.group = group;
                cell.m_SelectButtonDisabled.group = group;
            }
        }
    }

    void UpdateState(){
        foreach (var cell in m_Cells){
            cell.UpdateState( this );
        }
    }
    
    public void ShowAll() {
        InventoryWindow.instance.InventoryToggle.isOn = true;
        Show();
    }

    public void ShowFCell( FurnitureCell _cell)
    {
        Show();
    }

    public void CloseFCell(ShopItem _item)
    {
        Close();
    }

    public int GetCellSize(){
        return -1;
    }

	/// <summary>
	/// Show this instance.
	/// </summary>
	public void Show()
	{
        // Opening is refused unless the middle focus area is clear.
        if (!GuiManager.instance.IsClear(GuiManager.FocusState.Middle))
            return;

        GUI.FocusControl(name);

        HideDescription();
        // Activating the object runs OnEnable, which builds or refreshes the cells.
        gameObject.SetActive(true);
        GetComponent<CloseableWindow>().AddToStack();
        Shown = true;

        GuiManager.instance.FocusCenter(m_WindowOutline, true);
	}

    public void ShowDescription( Sprite _sprite, string _name, string _desc, bool brief = false)
    {
        if (_sprite)
        {
            m_Preview.gameObject.SetActive(true);
            m_Preview.texture = _sprite.texture;
        }
        else
        {
            m_Preview.gameObject.SetActive(false);
        }
        // Empty text hides its element, so ShowDescription(null, empty, empty) clears the panel.
        m_NameText.gameObject.SetActive(_name != string.Empty);
        m_NameText.text = _name;

        m_DescriptionText.gameObject.SetActive(_desc != string.Empty);
        m_DescriptionText.text = _desc;

        // Brief hover previews never count as a selection, so hovering other cells cannot replace
        // a chosen item's description.
        HasSelectedItem = (_desc != string.Empty && !brief);
    }

    public void HideDescription()
    {
        m_Preview.gameObject.SetActive(false);
        m_NameText.gameObject.SetActive(false);
        m_DescriptionText.gameObject.SetActive(false);
    }

	/// <summary>
	/// Close this instance.
	/// </summary>
	public void Close()
	{
        // When the window is already closed, returning early keeps the stack removal and
        // CloseMiddle from running twice.
        if (!gameObject.activeSelf)
            return;

        InventoryWindow.instance.InventoryToggle.isOn = false;

		gameObject.SetActive( false );

        GetComponent<CloseableWindow>().RemoveFromStack();
        Shown = false;

        GuiManager.instance.CloseMiddle();
	}
}
