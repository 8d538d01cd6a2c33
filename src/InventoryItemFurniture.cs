using UnityEngine;

public class InventoryItemFurniture : InventoryItemBase
{
	public GameObject Prefab;

	public override void Present(Npc npc)
	{
		npc.PresentFurniture(this);
	}
}
