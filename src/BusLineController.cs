/*
 * Runs a bus cycle that collects waiting npcs and drops off queued ones. Update starts a trip when
 * any child waypoint holds an npc that is not keep-going, or when a bus call is pending. StartBus
 * waits StartDelay, shows the bus at StartPoint and moves it to StopPoint, passing BusLeaves as
 * the completion callback. BusLeaves waits StopDelay, sends waiting holders to LeavePoint hidden,
 * and releases queued npcs at LeavePoint one after another. It then drives the bus to FinishPoint
 * and hides it. Bring and CallBus queue npcs and calls; OnSave and OnLoad keep the queue by UID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BusLineController : MonoBehaviour, SaveLoadHandler
{
    /// <summary>
    /// Set in Start, so the instance that starts last overwrites it.
    /// </summary>
    public static BusLineController instance;

    public WayPoint StartPoint;
    public WayPoint StopPoint;
    public WayPoint FinishPoint;
    public WayPoint LeavePoint;

    public Transform Bus;
    public Animator BusAnimation;

    public float StartDelay = 1f;
    public float StopDelay = 5f;
    public float NpcDelay = 0.5f;
    public float MoveTime = 5f;

    List<Npc> m_Npcs = new List<Npc>();
    /// <summary>
    /// Cached once in Start from child WayPoints; Update and BusLeaves scan it for waiting holders.
    /// </summary>
    WayPoint[] m_Points;
    float m_Delay;
    /// <summary>
    /// True from StartBus until the bus reaches FinishPoint; it stops Update and StartBus from
    /// beginning a second trip.
    /// </summary>
    bool m_InProgress;
    /// <summary>
    /// Any positive count starts a trip; BusLeaves resets it to zero.
    /// </summary>
    int m_BusCalls;

    void Start()
    {
        instance = this;
        m_Points = GetComponentsInChildren<WayPoint>();

        Bus.gameObject.SetActive(false);
    }

    void Update()
    {
        if (!m_InProgress)
        {
            foreach (var point in m_Points)
            {
                var _holder = point.Holder;

                // A holder that is not keep-going counts as waiting for the bus.
                if (_holder && !_holder.IsKeepGoing())
                {
                    StartBus();
                    return;
                }
            }

            if (m_BusCalls > 0)
                StartBus();
        }
    }

    public void CallBus()
    {
        m_BusCalls++;
    }

    void StartBus()
    {
        if (m_InProgress)
            return;

        Misc.DelayedAction(this, StartDelay, () => 
        {
            Bus.gameObject.SetActive(true);
            Bus.position = StartPoint.transform.position;

            StartCoroutine(Actions.Move(Bus, StopPoint.transform.position, MoveTime, () => BusLeaves()));
        
        }, false);

        // Set right away rather than inside the delayed action, so Update does not schedule more
        // trips during StartDelay.
        m_InProgress = true;
    }

    public void Bring(Npc _npc)
    {
        m_Npcs.Add(_npc);
        CallBus();
    }

    public void Bring(Npc[] _npc)
    {
        m_Npcs.AddRange(_npc);
        CallBus();
    }

    void BusLeaves()
    {
        BusAnimation.SetTrigger("next");

        Misc.DelayedAction(this, StopDelay, () => 
        {
            foreach (var point in m_Points)
            {
                var npc = point.Holder;

                if (npc && !npc.IsKeepGoing())
                {
                    // The waiting npc is hidden, sent toward LeavePoint and its waypoint freed for
                    // others.
                    npc.SetAlpha(0f);
                    npc.Target = LeavePoint.transform;
                    point.Holder = null;

                    // Settlers who reach the callback are queued and paused with a new bus call,
                    // so a later trip brings them back.
                    npc.CustomCallback.AddListener(() => 
                    {
                        if (npc.Settler)
                        {
                            CallBus();

                            m_Npcs.Add(npc);
                            npc.Pause();
                        }
                    });
                }
            }

            for (int i = 0; i < m_Npcs.Count; i++)
            {
                // Copied to a local so each delayed closure keeps its own npc rather than reading
                // the list after it is cleared.
                var npc = m_Npcs[i];

                // Arrivals are staggered: with NpcDelay 0.5 and three npcs they appear at 0, 0.5
                // and 1.0 seconds.
                Misc.DelayedAction(this, NpcDelay * i, () => 
                {
                    npc.transform.position = LeavePoint.transform.position;
                    npc.SetAlpha(1f);
                    npc.Resume();
                    
                }, false);
            }

            // The bus departs after the last arrival slot, e.g. 3 × 0.5 = 1.5 seconds.
            Misc.DelayedAction(this, NpcDelay * m_Npcs.Count, () => 
            {
                BusAnimation.SetTrigger("next");
                StartCoroutine(Actions.Move(Bus, FinishPoint.transform.position, MoveTime, () => 
                {
                    Bus.gameObject.SetActive(false);
                    m_InProgress = false;
                }));
            }, false);

            // Safe to clear here because the closures above already hold their npcs and the
            // departure delay already used the count.
            m_Npcs.Clear();
            m_BusCalls = 0;
        
        }, false);
    }

    public void OnSave(Queue<object> data)
    {
        Func<Npc, string> getUid = npc => SaveLoadManager.GetUID(npc.gameObject);

        // Queued npcs are stored as a list of UIDs.
        data.Enqueue(m_Npcs.Select(n => getUid(n)).ToList());
    }

    public void OnLoad(Queue<object> data)
    {
        var npcs = Misc.GetAllObjectsInScene<Npc>();

        Func<string, Npc> getByUid = uid => npcs.FirstOrDefault(n => SaveLoadManager.GetUID(n.gameObject) == uid);

        var _names = (List<string>)data.Dequeue();

        // UIDs that match no npc in the scene are dropped.
        m_Npcs = _names.Select(uid => getByUid(uid)).Where(n => n != null).ToList();

        if (m_Npcs.Count > 0)
        {
            // Restored passengers are hidden and paused as if in transit, and a bus call makes the
            // next trip drop them off.
            m_Npcs.Modify(n => 
            {
                n.SetAlpha(0f);

                n.Pause();
            });

            CallBus();
        }
    }

    public string HandlerID()
    {
        return SaveLoadManager.GetUID(gameObject);
    }
}
