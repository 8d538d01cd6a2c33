/*
 * Real seconds, scaled up to game time by the shared time coefficient.
 */
using UnityEngine;

[System.Serializable]
public class RealTime
{
	public float seconds;

	public float gameTime
	{
		get
		{
			return seconds * BalanceSingleton<GameSettings>.instance.timeKoefficient;
		}
	}
}
