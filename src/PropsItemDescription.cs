/*
 * Describes the focused item in a props window and offers take, steal, take-all and info actions.
 * Show records the item view, npcs and brief flag that the other members read. A brief view, which
 * comes from hovering, hides the take and steal buttons and does not count as a selection. The
 * info panel replaces the description when the item can add something new to a present npc's
 * dossier.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PropsItemDescription : MonoBehaviour
{
	public Text m_ItemName;

	public Text m_Descr;

	public GameObject m_Info;

	public GameObject TakeContainer;

	public GameObject StealContainer;

	public GameObject TakeAllContainer;

	public IObservableCollection<InventoryItemBase> ItemsList;

	private PropsInventoryItemView m_ItemView;

	private Npc[] m_Npcs;

	private bool m_BriefView;

	public void OnInfoClick()
	{
		if (BehaviourSingleton<TimeManager>.instance.paused)
		{
			return;
		}
		// Disabling the link makes IsInfoEnabled return false, so Action4 cannot file the same
		// info again until the next Show.
		this.m_Info.GetComponentInChildren<HyperLink>().enabled = false;
		Animator animator = base.GetComponent<Animator>();
		if (animator)
		{
			animator.SetTrigger("clicked");
		}
		Npc infoOwner = null;
		foreach (Npc npc in this.m_Npcs)
		{
			// When several npcs accept the item, the last of them becomes the page that opens.
			if (BehaviourSingleton<Dossier>.instance.AddItem(npc, this.m_ItemView.item))
			{
				infoOwner = npc;
			}
		}
		BehaviourSingleton<Book>.instance.OpenDossierPage();
		if (infoOwner)
		{
			// With a gamepad, the index click waits one frame after the GUI layer is raised.
			if (InputService.IsGamepad())
			{
				GuiManager.instance.IncLayer();
				Misc.NextFrame(GuiManager.instance, delegate
				{
					BehaviourSingleton<Book>.instance.OnClickApartmentIndex(infoOwner);
				});
			}
			else
			{
				BehaviourSingleton<Book>.instance.OnClickApartmentIndex(infoOwner);
			}
		}
	}

	public void OnAnimationFinish()
	{
		this.m_Info.SetActive(false);
		this.m_Descr.gameObject.SetActive(true);
	}

	public bool IsInfoEnabled()
	{
		return this.m_Info.GetComponentInChildren<HyperLink>().enabled;
	}

	public void UpdateTakeAllButton()
	{
		// Example: with a mouse and a fully shown item, the button stays hidden even when the list
		// has items and the player can take all.
		bool active = this.ItemsList != null && this.ItemsList.Any<InventoryItemBase>() && BehaviourSingleton<Player>.instance.CanTakeAll() && (InputService.IsGamepad() || this.m_BriefView || this.m_ItemView == null);
		this.TakeAllContainer.SetActive(active);
	}

	public void Show(PropsInventoryItemView itemView, Npc[] npcs, bool brief = false)
	{
		this.m_ItemView = itemView;
		this.m_Npcs = npcs;
		this.m_BriefView = brief;
		InventoryItemBase item = (!itemView) ? null : itemView.item;
		this.UpdateTakeAllButton();
		if (item != null)
		{
			base.gameObject.SetActive(true);
			bool stolen = BehaviourSingleton<Player>.instance.IsItemStolen(item);
			this.TakeContainer.SetActive(!stolen && !brief);
			this.StealContainer.SetActive(stolen && !brief);
			this.m_Descr.text = item.Description;
			this.m_ItemName.text = item.Name;
			bool showInfo = false;
			if (this.m_Npcs != null && !brief && item is InventoryItem)
			{
				InventoryItem inventoryItem = item as InventoryItem;
				// Info shows if, for some npc, the item is info-flagged and matches that npc's
				// interests, or is forbidden by directives, and that npc's dossier holds neither
				// this interest nor this item.
				showInfo = this.m_Npcs.Any((Npc npc) => (inventoryItem.Info && NpcDossier.CheckInterests(npc, item) || BehaviourSingleton<Directives>.instance.IsItemForbidden(item)) && !BehaviourSingleton<Dossier>.instance.GetDossier(npc).IsInterestInDossierAlready(item) && !BehaviourSingleton<Dossier>.instance.GetDossier(npc).HasItem(item));
				this.m_Info.GetComponentInChildren<Text>().text = ((!showInfo) ? string.Empty : LC.T(inventoryItem.InfoText, false));
			}
			this.m_Descr.gameObject.SetActive(!showInfo);
			this.m_Info.SetActive(showInfo);
			this.m_Info.GetComponentInChildren<HyperLink>().enabled = showInfo;
			Animator animator = base.GetComponent<Animator>();
			if (animator)
			{
				animator.enabled = showInfo;
			}
		}
		else
		{
			base.gameObject.SetActive(false);
		}
	}

	public void OnTakeClick()
	{
		InventoryWindow.instance.DropItem(this.m_ItemView.item);
		// Once the last unit is taken, the panel hides.
		if (this.m_ItemView && this.m_ItemView.item.count == 0)
		{
			this.Show(null, null, false);
		}
	}

	public bool HasSelectedItem()
	{
		return this.m_ItemView != null && !this.m_BriefView;
	}
}
