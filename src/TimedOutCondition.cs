/*
 * Counts down from m_Time.seconds by the game-time delta on each Update, raising Tick with the
 * remaining and the total seconds. Once the counter reaches zero or below, it drops all Tick
 * subscribers, sets complete and calls OnComplete once. The remaining time is saved after the base
 * data, so a loaded timer resumes where it stopped.
 */
using FullInspector;
using System;
using System.Collections.Generic;

[TaggedProperty("-> Time")]
public class TimedOutCondition : QuestCondition
{
    public GameTime m_Time = new GameTime();
    public bool ShowTime = true;
    public event Action<float, float> Tick;
    private float m_Counter;
    public override void OnActivated()
    {
        m_Counter = m_Time.seconds;
    }
    protected override void OnReset()
    {
        // Drops Tick subscribers on reset so listeners from an earlier run get no further ticks.
        Tick = null;
    }
    public override void Update()
    {
        if (m_Counter > 0)
        {
            m_Counter -= BehaviourSingleton<TimeManager>.instance.gameTimeDelta;
            if (Tick != null)
                Tick(m_Counter, (float)m_Time.seconds);
        }
        else if (!complete)
        {
            Tick = null;
            complete = true;
            OnComplete();
        }
    }
    public override void OnSave(Queue<object> data)
    {
        base.OnSave(data);
        data.Enqueue(m_Counter);
    }

    public override void OnLoad(Queue<object> data)
    {
        base.OnLoad(data);
        m_Counter = (float)data.Dequeue();
    }
}
