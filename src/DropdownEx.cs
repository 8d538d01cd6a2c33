using UnityEngine.UI;

public class DropdownEx : Dropdown
{
}
