/*
 * Stores game time as a whole number of seconds. It gives hours and minute-of-hour, compares
 * values by seconds, and turns game seconds into real seconds with the shared time coefficient.
 */
using UnityEngine;

[System.Serializable]
public class GameTime
{
	public int seconds;

	public float hours
	{
		get
		{
			return seconds / 3600;
		}
	}
	public float minutes
	{
		get
		{
			// Integer division is used, so 5430 seconds gives hours 1 (5430 / 3600) and minutes 30
			// (90 % 60).
			return seconds / 60 % 60;
		}
	}

	public static bool operator >(GameTime x, GameTime y)
	{
		return x.seconds > y.seconds;
	}

	public static bool operator <(GameTime x, GameTime y)
	{
		return x.seconds < y.seconds;
	}

	public static bool operator >=(GameTime x, GameTime y)
	{
		return x.seconds >= y.seconds;
	}

	public static bool operator <=(GameTime x, GameTime y)
	{
		return x.seconds <= y.seconds;
	}

	public float realTime
	{
		get
		{
			return seconds / BalanceSingleton<GameSettings>.instance.timeKoefficient;
		}
	}
}
