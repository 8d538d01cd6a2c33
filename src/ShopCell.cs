/*
 * Drives one shop cell. After ShopWindow assigns an item and calls UpdateState, the cell shows the
 * price in money or state points, the icon, and whether the item can be previewed. It keeps the
 * buy button enabled only while funds cover the price. Buying adds one item to the player's
 * inventory, charges Funds and then refreshes the cell. Selection toggles and pointer or gamepad
 * hover show a full or brief description through the owning ShopWindow, which UpdateState must set
 * before any of these run.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopCell : MonoBehaviour, IGamepadSelectable {
    
    public Button m_BuyButton;
    public Toggle m_SelectButton;
    public Toggle m_SelectButtonDisabled;
    public Text m_CountText;
    public Image m_CountImage;
    public GameObject m_PriceMoneyContainer;
    public GameObject m_PriceStateContainer;
    public RawImage m_Texture;
    public Image m_DisableImage;
    public Image m_ToggleImage;
    public Image m_ToggleDisableImage;
    public float Disbaled = 0.5f;

    [HideInInspector]
    public InventoryItemBase m_Item;

    ShopWindow m_ShopWindow;
    bool m_Selected;

    void Awake() {
        // Any change to money or state points re-evaluates affordability, so the buttons follow
        // funds without the window being reopened.
        Funds.instance.ChangeMoneyEvent += (int val) => {
            UpdateBuyButtonState();
        };
        Funds.instance.ChangeStatePointsEvent += (int val) =>
        {
            UpdateBuyButtonState();
        };
    }

    void Start(){
        m_BuyButton.onClick.AddListener(OnBuyButtonClick);
        m_SelectButton.onValueChanged.AddListener(OnSelectButtonClick);
        m_SelectButtonDisabled.onValueChanged.AddListener(OnSelectButtonClick);

        // Both toggles join the SceneGui group, replacing any group set when the cell was created,
        // so only one toggle in that group can be on at a time.
        m_SelectButton.group = SceneGui.instance.GetComponent<ToggleGroup>();
        m_SelectButtonDisabled.group = SceneGui.instance.GetComponent<ToggleGroup>();
    }

    public void UpdateState( ShopWindow shopWindow ) {
        m_ShopWindow = shopWindow;

        if (m_Item.Currency == InventoryItemBase.CurrencyInShop.Money)
        {
            m_PriceStateContainer.SetActive(false);
            m_PriceMoneyContainer.GetComponentInChildren<Text>().text = m_Item.Price.ToString();
        }
        else
        {
            m_PriceMoneyContainer.SetActive(false);
            m_PriceStateContainer.GetComponentInChildren<Text>().text = m_Item.StatePointsPrice.ToString();
        }
        m_Texture.texture = m_Item.icon.texture;

        bool show = false;
        // Spy devices and ordinary items are always previewable; furniture is previewable only if
        // at least one NPC is a settler.
        if (m_Item is InventoryItemSpyDevice)
        {
            show = true;
        }
        else if (m_Item is InventoryItemFurniture)
        {
            var npcs = Npc.GetAllNpcs();
            foreach (var npc in npcs)
            {
                if (npc.Settler)
                {
                    show = true;
                }
            }
        }
        else
        {
            show = true;
        }

        // Items that cannot be previewed get the disable overlay and the disabled toggle instead
        // of the normal one.
        m_DisableImage.gameObject.SetActive(!show);

        UpdateBuyButtonState();

        if (m_ToggleImage != null)
        {
            m_ToggleImage.sprite = m_Item.icon;
        }
        if(m_ToggleDisableImage != null)
        {
            m_ToggleDisableImage.sprite = m_Item.icon;
        }
        m_SelectButton.gameObject.SetActive(show);
        m_SelectButtonDisabled.gameObject.SetActive(!show);
    }

    void UpdateBuyButtonState()
    {
        if (m_Item.Currency == InventoryItemBase.CurrencyInShop.Money)
        {
            // A price equal to the balance counts as affordable: a price of 100 with money of 100
            // enables the button.
            m_BuyButton.interactable = m_Item.Price <= Funds.instance.money;
        }
        else
        {
            m_BuyButton.interactable = m_Item.StatePointsPrice <= Funds.instance.statePoints;
        }
    }

    void OnInstallButtonClick()
    {
        Install();
    }

    void OnBuyButtonClick()
    {
        if (m_Item.Currency == InventoryItemBase.CurrencyInShop.Money)
        {
            Install();
        }
        else
        {
            BuyForStatePoints();
        }
        
    }

    public void OnSelectButtonClick( bool _value )
    {
        // Toggle changes are ignored while Action1 was pressed this frame.
        if (InputService.action.Action1.WasPressed)
        {
            return;
        }
        ShowDescription( _value );

        // Turning on a cell that is already selected collapses it: all inventory toggles are
        // cleared, the full description is hidden and the brief hover preview is shown again.
        if (_value && m_Selected)
        {
            SceneGui.instance.DisableInventoryToggles();
            ShowDescription(false);
            OnPointerEnter();
            m_Selected = false;
        }
        else
        {
            m_Selected = _value;
        }
    }

    void ShowDescription( bool _value, bool brief = false)
    {
        Sprite sprite = null;
        string name = string.Empty;
        string desc = string.Empty;

        // When hiding, empty strings and a null sprite are sent, which also clears the window's
        // HasSelectedItem.
        if (_value)
        {
            sprite = m_Item.Preview;
            name = LC.T(m_Item.Name);
            desc = LC.T(m_Item.Description);
        }
        m_ShopWindow.ShowDescription(sprite, name, desc, brief);
    }

    public void OnPointerEnter()
    {
        // Hover only previews while nothing is selected, so it never overwrites a chosen item's
        // full description.
        if (!m_ShopWindow.HasSelectedItem)
        {
            ShowDescription(true, true);
        }
    }

    public void OnPointerExit()
    {
        if (!m_ShopWindow.HasSelectedItem)
        {
            ShowDescription(false);
        }
    }

    void Install()
    {
        // Only money is checked and charged here. The purchase is skipped silently when funds fall
        // short, but the cell is refreshed either way.
        if(Funds.instance.money >= m_Item.Price)
        {
            Player.instance.inventory.Add(m_Item, 1);
            Funds.instance.BuyFurniture(m_Item.Price, LC.T(m_Item.Name), InventoryItemBase.CurrencyInShop.Money);
        }
        UpdateState(m_ShopWindow);
    }

    void BuyForStatePoints()
    {
        if(Funds.instance.statePoints >= m_Item.StatePointsPrice)
        {
            Player.instance.inventory.Add(m_Item, 1);
            Funds.instance.BuyFurniture(m_Item.StatePointsPrice, LC.T(m_Item.Name), m_Item.Currency);
        }
        UpdateState(m_ShopWindow);
    }

    void OnDisable()
    {
        m_SelectButton.isOn = false;
        m_SelectButtonDisabled.isOn = false;
    }

    #region IGamepadSelectable implementation

    public void OnGamepadSelect()
    {
        if (InputService.IsGamepad() && m_ShopWindow)
        {
            OnPointerEnter();
        }
    }

    public void OnGamepadDeselect()
    {
        if (InputService.IsGamepad() && m_ShopWindow)
        {
            OnPointerExit();
        }
    }

    public void OnAction1()
    {
        OnBuyButtonClick();
    }

    public void OnAction2()
    {
    }

    public void OnAction3()
    {
    }

    public void OnAction4()
    {
    }
    
    #endregion
}
