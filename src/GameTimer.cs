/*
 * Counts a duration down through Tick and runs the timeout action once when it reaches zero. Stop
 * ends the timer without running the action.
 */
using UnityEngine;

public class GameTimer
{
	private System.Action m_Action;
	private float m_Time;

	public GameTimer(float time, System.Action timeoutAction) 
	{
		m_Time = time;
		m_Action = timeoutAction;
	}

	public bool isComplete
	{
		get
		{
			return m_Time == 0;
		}
	}

	public void Stop()
	{
		m_Time = 0;
		m_Action = null;
	}

	public void Tick(float ticks)
	{
		// Min clamps the time at exactly zero.
		m_Time -= Mathf.Min(ticks, m_Time);
		if (m_Time == 0 && m_Action != null)
		{
			m_Action();
			m_Action = null;
		}
	}
}
