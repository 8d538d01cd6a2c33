/*
 * Runs the in-game calendar clock. Each unpaused frame advances a DateTimeOffset by the frame time
 * multiplied by the time coefficient, and raises the day-start and day-end events when the hour
 * reaches the configured start and end hours. Pauses are counted, so every caller must release its
 * own pause.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TimeManager : BehaviourSingleton<TimeManager>, SaveLoadHandler
{
	public float m_SpeedUpValue = 10f;

	private int m_PauseCount = 0;
	private float m_TempScale;
	private DateTimeOffset m_Clock;

	public Action<int> DayStartedEvent;
	public Action<int> DayCompleteEvent;

	void Awake()
	{
		SaveLoadManager.Handle(this);
	}

	void Start()
	{
		Time.timeScale = 1f;
		m_Clock = new DateTimeOffset(BalanceSingleton<GameSettings>.instance.m_StartYear, BalanceSingleton<GameSettings>.instance.StartMonth, BalanceSingleton<GameSettings>.instance.StartDay, BalanceSingleton<GameSettings>.instance.m_DayStartHour, 0, 0, TimeSpan.Zero);
	}

	public DateTime DateTime
	{
		get
		{
			return m_Clock.DateTime;
		}
	}

	public int seconds
	{
		get
		{
			return DateTime.Hour * 3600 + DateTime.Minute * 60 + DateTime.Second;
		}
	}

	public int day
	{
		get;
		private set;
	}

	public bool dayNow
	{
		get;
		private set;
	}

	public float gameTimeDelta
	{
		get
		{
			return Time.deltaTime * BalanceSingleton<GameSettings>.instance.timeKoefficient;
		}
	}

	public bool paused
	{
		get
		{
			return m_PauseCount > 0;
		}
	}

	public void Pause(bool pause)
	{
		if (pause)
		{
			// Time.timeScale is saved only on the first pause and restored only on the last
			// release, so two Pause(true) calls and one Pause(false) call keep it at 0.
			if (m_PauseCount++ == 0)
			{
				m_TempScale = Time.timeScale;
				Time.timeScale = 0f;
			}
		}
		else if (--m_PauseCount == 0)
		{
			Time.timeScale = m_TempScale;
		}
	}

	public void SpeedUp(bool on)
	{
		if (m_PauseCount == 0)
		{
			if (on)
			{
				Time.timeScale = m_SpeedUpValue;
			}
			else
			{
				Time.timeScale = 1;
			}
		}
	}

	public bool speedUp
	{
		get
		{
			return Time.timeScale > 1f;
		}
	}

	public DateTime GetDate(int day)
	{
		DateTimeOffset firstDay = new DateTimeOffset(BalanceSingleton<GameSettings>.instance.m_StartYear, BalanceSingleton<GameSettings>.instance.StartMonth, BalanceSingleton<GameSettings>.instance.StartDay, BalanceSingleton<GameSettings>.instance.m_DayStartHour, 0, 0, TimeSpan.Zero);
		return firstDay.AddDays(day - 1).DateTime;
	}

	void Update()
	{
		if (m_PauseCount == 0)
		{
			// Scaled deltaTime is used, so speed-up also multiplies the clock: a coefficient of 60
			// with a timeScale of 10 advances 600 game seconds per real second.
			m_Clock = m_Clock.AddTicks((long)(Time.deltaTime * BalanceSingleton<GameSettings>.instance.timeKoefficient * TimeSpan.TicksPerSecond));

			if (!dayNow)
			{
				var time = DateTime;

				// The clock starts at the start hour, so the first unpaused frame moves day from 0
				// to 1. dayNow stops repeats within that hour.
				if (time.Hour == BalanceSingleton<GameSettings>.instance.m_DayStartHour)
				{
					++day;
					dayNow = true;

					if (DayStartedEvent != null)
					{
						DayStartedEvent(day);
					}
				}
			}

			if (dayNow)
			{
				if (DateTime.Hour == BalanceSingleton<GameSettings>.instance.m_DayEndHour)
				{
					dayNow = false;

					if (DayCompleteEvent != null)
					{
						DayCompleteEvent(day);
					}
				}
			}
		}
	}

	void SaveLoadHandler.OnSave(Queue<object> data)
	{
		data.Enqueue(m_Clock.Ticks);
		data.Enqueue(dayNow);
		data.Enqueue(day);
	}

	/// <summary>
	/// Dequeues in OnSave order, and each unboxing cast needs the exact saved type: long, then
	/// bool, then int.
	/// </summary>
	void SaveLoadHandler.OnLoad(Queue<object> data)
	{
		m_Clock = new DateTimeOffset((long)data.Dequeue(), TimeSpan.Zero);
		dayNow = (bool)data.Dequeue();
		day = (int)data.Dequeue();
	}

	string SaveLoadHandler.HandlerID()
	{
		return SaveLoadManager.GetUID(gameObject);
	}
}
