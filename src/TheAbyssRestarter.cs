/*
 * Holds Inspector fields for an app id, an SDK manager object and status labels; its Awake does
 * nothing.
 */
using TheAbyssNet;
using TheAbyssExample;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TheAbyssRestarter : MonoBehaviour
{
	public uint AppId;
	public GameObject TheAbyssSdkManager;
	public bool ShowApiStatus;
	public Text ApiStatus;
	public Text ApiInfo;

	private bool SkipSdkRestarter = false;

	void Awake()
	{
	}
}
