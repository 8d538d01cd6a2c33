// A non-generic drop target for inventory items, so that windows can be components of their own.
public abstract class InventoryDropHandler : DropHandler<InventoryItemBase>
{
}
