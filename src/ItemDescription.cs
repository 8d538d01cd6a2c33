using UnityEngine;
using UnityEngine.UI;

// The inventory's detail panel: the selected item's name and description, hidden when none is.
public class ItemDescription : MonoBehaviour
{
	public Text m_ItemName;

	public Text m_Descr;

	public void Show(InventoryItemBase item)
	{
		base.gameObject.SetActive(item != null);
		if (item != null)
		{
			this.m_ItemName.text = item.Name;
			this.m_Descr.text = item.Description;
		}
	}
}
