public class InventoryItemSpyDevice : InventoryItemBase
{
	public enum DeviceType
	{
		Camera,
		Tap
	}

	public InventoryItemSpyDevice.DeviceType Type;

	// For a camera, the index of the CameraDeviceController level it shows.
	public int Level;
}
