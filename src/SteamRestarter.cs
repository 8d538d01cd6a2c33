/*
 * On Awake, asks Steamworks whether the game must be relaunched through Steam for AppId, and quits
 * if so.
 */
using Steamworks;
using UnityEngine;

public class SteamRestarter : MonoBehaviour
{
	#region Variables

	public uint AppId;

	#endregion

	#region MonoBehaviour

	private void Awake()
	{
		if (SteamAPI.RestartAppIfNecessary(new AppId_t(AppId)))
		{
			Application.Quit();
			return;
		}
	}
	#endregion
}
