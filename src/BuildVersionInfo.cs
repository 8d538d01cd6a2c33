/*
 * On Awake, writes the DLC version and the version string, joined by a hyphen, into this object's
 * LocalizedText.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildVersionInfo : MonoBehaviour
{
	public GameVersion GameVersion;

	// Use this for initialization
	void Awake()
	{
		gameObject.GetComponent<LocalizedText>().text = GameVersion.DlcVersion + "-" + GameVersion.MakeVersionString();
	}
}
