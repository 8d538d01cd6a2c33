/*
 * Shows one item from a searched container and feeds the shared PropsItemDescription. Hovering
 * gives a brief view, while clicking or gamepad selection gives a full view with take and info
 * actions. Init must run after the view sits under a PropsInventoryWindow, because it takes the
 * description panel and the npcs from that window.
 */
using UnityEngine;
using UnityEngine.UI;

public class PropsInventoryItemView : MonoBehaviour, IGamepadSelectable
{
	public Text m_CountText;

	public GameObject m_CountImage;

	public Text m_NameText;

	public Image m_ToggleImage;

	public Toggle m_Toggle;

	public GameObject m_Exclamation;

	public Image m_Image;

	private PropsItemDescription m_Description;

	private Npc[] m_Npcs;

	private bool m_Selected;

	public InventoryItemBase item
	{
		get;
		private set;
	}

	private void Start()
	{
	}

	public void Init(InventoryItemBase item)
	{
		this.item = item;
		this.UpdateState();
		PropsInventoryWindow window = base.GetComponentInParent<PropsInventoryWindow>();
		this.m_Description = window.m_Description;
		this.m_Npcs = window.npcs;
		// All item toggles share the SceneGui toggle group, so selecting one deselects the others.
		this.m_Toggle.group = BehaviourSingleton<SceneGui>.instance.GetComponent<ToggleGroup>();
	}

	public void UpdateState()
	{
		this.m_Image.sprite = this.item.icon;
		this.m_ToggleImage.sprite = this.item.icon;
		this.m_CountText.text = this.item.count.ToString();
		this.m_NameText.text = this.item.Name;
		// The count badge appears only for counts above 1. Update repeats this every frame, so
		// taking single units shows at once.
		this.m_CountImage.SetActive(this.item.count > 1);
	}

	public void OnClick(bool select)
	{
		if (InputService.action.Action1.WasPressed)
		{
			return;
		}
		if (select)
		{
			this.m_Description.Show(this, this.m_Npcs, false);
		}
		else
		{
			this.m_Description.Show(null, null, false);
		}
		// Clicking an item that is already selected clears all toggles and hides the full view.
		// The description then has no selection, so OnPointerEnter reopens it in brief form.
		if (select && this.m_Selected)
		{
			BehaviourSingleton<SceneGui>.instance.DisableInventoryToggles();
			this.m_Description.Show(null, null, false);
			this.OnPointerEnter();
			this.m_Selected = false;
		}
		else
		{
			this.m_Selected = select;
		}
	}

	public void OnPointerEnter()
	{
		if (!this.m_Description.HasSelectedItem())
		{
			this.m_Description.Show(this, this.m_Npcs, true);
		}
	}

	public void OnPointerExit()
	{
		if (!this.m_Description.HasSelectedItem())
		{
			this.m_Description.Show(null, null, false);
		}
	}

	private void Update()
	{
		this.m_CountText.text = this.item.count.ToString();
		this.m_CountImage.SetActive(this.item.count > 1);
	}

	public void OnGamepadSelect()
	{
		if (InputService.IsGamepad() && this.m_Description)
		{
			this.m_Description.Show(this, this.m_Npcs, false);
		}
	}

	public void OnGamepadDeselect()
	{
		if (InputService.IsGamepad() && this.m_Description)
		{
			this.m_Description.Show(null, null, false);
		}
	}

	public void OnAction1()
	{
		if (this.m_Description && this.m_Description.HasSelectedItem())
		{
			this.m_Description.OnTakeClick();
		}
	}

	public void OnAction2()
	{
	}

	public void OnAction3()
	{
	}

	public void OnAction4()
	{
		if (this.m_Description && this.m_Description.IsInfoEnabled())
		{
			this.m_Description.OnInfoClick();
		}
	}
}
