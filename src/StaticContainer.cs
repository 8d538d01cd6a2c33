/*
 * Holds one static float, RunningTime, shared process-wide and starting at zero.
 */
using UnityEngine;

public class StaticContainer
{
	public static float RunningTime = 0f;
}
