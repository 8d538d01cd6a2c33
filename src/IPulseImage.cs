using UnityEngine;
using UnityEngine.UI;

public interface IPulseImage
{
	MonoBehaviour GetObject();
	Image GetImage();
}
