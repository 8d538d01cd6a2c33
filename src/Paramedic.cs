/*
 * Runs a car of doctors that serve queued calls: sanitation of an apartment or a blood test for an
 * Npc. New calls join a queue that puts available calls first. CarIn brings the car, places the
 * doctors at the car waypoint and hands each one a call through FindNextCall. EventCompleted gives
 * the finishing doctor the next call. A doctor with nothing left walks to the car, and CarOut
 * sends the car away only after the last doctor is back. Update runs the assigned calls and
 * recalls the free car while calls wait.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using Yarn.Unity.Example;

using System.Collections.Generic;
using System.Linq;


public class Paramedic : BehaviourSingleton<Paramedic>, SaveLoadHandler
{
    /// <summary>
    /// Free means the car is away and can be called, InAction means it is racing in or out and
    /// requests are ignored, IsHere means the car is parked and the doctors are active.
    /// </summary>
    private enum CarStates
    {
        Free,
        InAction,
        IsHere,
    }

    [SerializeField]
    private WayPoint m_CarWaypoint;
    [SerializeField]
    private Npc[] m_Doctors;
    [SerializeField]
    private PoliceCar m_Car;
    [SerializeField]
    private NPCAction m_OpenDoorAction;
    [SerializeField]
    private NPCAction m_SanitationAction;
    [SerializeField]
    private NPCAction m_GotoCarAction;
    [SerializeField]
    private NPCSocialAction m_BloodTestAction;
    [SerializeField]
    private bool TEST_SANITATION;
    [SerializeField]
    private Npc TEST_BLOOD_TEST;

    /// <summary>
    /// Current call per doctor, where null means idle. Start adds a key for every doctor so the
    /// indexer lookups in CarIn and Update find one.
    /// </summary>
    private readonly Dictionary<Npc, ParamedicCall> m_Calls = new Dictionary<Npc, ParamedicCall>();
    private List<ParamedicCall> m_CallsQueue = new List<ParamedicCall>();
    /// <summary>
    /// Doctors not yet back at the car; CarOut leaves when this reaches zero.
    /// </summary>
    private int m_CarOut;
    private CarStates m_CarState;

    private static readonly string SAVE_VERSION = "2.3";

    public NPCAction SanitationAction
    {
        get
        {
            return m_SanitationAction;
        }
    }

    public NPCAction OpenDoorAction
    {
        get
        {
            return m_OpenDoorAction;
        }
    }

    public NPCSocialAction NewBloodTestAction
    {
        get
        {
            // Every access returns a new instance.
            return m_BloodTestAction.InstantiateWithUniqueName();
        }
    }

    public ParamedicSanitation StartSanitation(Apartment apartment)
    {
        var call = new ParamedicSanitation(apartment);
        AddCall(call);
        CarIn();
        return call;
    }

    public ParamedicBloodTest StartBloodTest(Npc npc)
    {
        var call = new ParamedicBloodTest(npc);
        AddCall(call);
        CarIn();
        return call;
    }

    /// <summary>
    /// Counts only queued calls, not those already held by doctors.
    /// </summary>
    public int GetCallsCount<T>() where T : ParamedicCall
    {
        return m_CallsQueue.Count(c => c is T);
    }

    public void EventCompleted(ParamedicCall call)
    {
        FindNextCall(call.Cop);
    }

    void AddCall(ParamedicCall call)
    {
        m_CallsQueue.Add(call);
        // Sorts the bools descending, so available calls come first, e.g. [false, true] becomes
        // [true, false]. List.Sort is not stable, so calls with equal availability may change
        // order.
        m_CallsQueue.Sort((c1, c2) => c2.IsAvailable().CompareTo(c1.IsAvailable()));
    }

    void CarIn()
    {
        // With the car parked, each idle doctor is counted as out again and given the next queued
        // call, so the car waits for it.
        if (m_CarState == CarStates.IsHere)
        {
            foreach (var cop in m_Doctors)
            {
                if (m_Calls[cop] == null)
                {
                    ++m_CarOut;
                    FindNextCall(cop);
                }
            }
        }
        // While racing, the request is dropped; the calls stay queued and Update calls again once
        // the car is Free.
        if (m_CarState != CarStates.Free)
        {
            return;
        }
        m_CarState = CarStates.InAction;
        m_Car.RaceIn(() =>
        {
            foreach (var cop in m_Doctors)
            {
                cop.transform.position = m_CarWaypoint.transform.position;
                cop.SetAlpha(1);
                cop.gameObject.SetActive(true);
                cop.GetComponent<UnityEngine.AI.NavMeshAgent>().enabled = true;
            }
            m_CarState = CarStates.IsHere;
            foreach (var cop in m_Doctors)
            {
                FindNextCall(cop);
            }
            // Every doctor counts as out after arrival.
            m_CarOut = m_Doctors.Length;
        }, false);

    }

    void CarOut()
    {
        // Counts down only while the car is here. With two doctors, the first return leaves 1 and
        // exits; the second reaches 0 and the car leaves.
        if (m_CarState != CarStates.IsHere
            || (--m_CarOut) > 0)
        {
            return;
        }
        m_CarState = CarStates.InAction;
        foreach (var cop in m_Doctors)
        {
            cop.SetAlpha(0);
            cop.gameObject.SetActive(false);
            cop.GetComponent<UnityEngine.AI.NavMeshAgent>().enabled = false;
        }
        m_Car.RaceOut(() =>
        {
            m_CarState = CarStates.Free;
        });
    }

    void FindNextCall(Npc cop)
    {
        // Drops whatever the doctor was doing before taking the new assignment.
        cop.ForceActionComplete(cop.CurrentAction);
        cop.ClearActionsQueue();
        if (m_CallsQueue.Count > 0)
        {
            var call = m_CallsQueue.First();
            m_CallsQueue.Remove(call);
            // A call that is not yet available still goes to this doctor, who first walks to the
            // car.
            if (!call.IsAvailable())
            {
                cop.ApplyAction(m_GotoCarAction);
            }
            m_Calls[cop] = call;
        }
        else
        {
            // Null marks the doctor idle for CarIn; finishing the walk to the car counts it off
            // through CarOut.
            m_Calls[cop] = null;
            cop.ApplyAction(m_GotoCarAction, null, null, () =>
            {
                CarOut();
            });
        }
    }

    public void StartGlobalSanitation()
    {
        var rent = Apartment.GetAllApartments();
        // Only rented apartments numbered below 10 are included; each one gets its own call.
        rent.Where(a => a.rented && a.number < 10).Modify(a => StartSanitation(a));
    }

    // Use this for initialization
    void Start()
    {
        foreach (var cop in m_Doctors)
        {
            m_Calls[cop] = null;
        }
        ExampleDialogueUI.CommandEvent += OnDialogCommand;
    }

    void OnDestroy()
    {
        ExampleDialogueUI.CommandEvent -= OnDialogCommand;
    }

    // Update is called once per frame
    void Update()
    {
        foreach (var cop in m_Doctors)
        {
            var call = m_Calls[cop];
            // The call updates only while Run reports true for this doctor.
            if (call != null && call.Run(cop))
            {
                call.Update();
            }
        }
        if (m_CarState == CarStates.Free && m_CallsQueue.Count > 0)
        {
            CarIn();
        }
    }

    void OnDialogCommand(string command, string[] args)
    {
        if (command == "paramedic_sanitation")
        {
            StartGlobalSanitation();
        }
    }

    string SaveLoadHandler.HandlerID()
    {
        return SaveLoadManager.GetUID(gameObject);
    }

    void SaveLoadHandler.OnSave(Queue<object> data)
    {
        // Load runs the same check, so on failure this handler neither writes nor reads queue
        // entries.
        if (!SaveLoadData.CheckSavesVersion(SAVE_VERSION))
            return;

        // Queued and assigned calls are both saved, skipping nulls and unsavable calls. The list
        // goes first, then each call's own data in the same order.
        var savedCalls = m_CallsQueue.Concat(m_Calls.Values).Where(c => c != null && c.IsSavable()).ToList();
        data.Enqueue(savedCalls);
        savedCalls.Modify(c => c.OnSave(data));
    }

    void SaveLoadHandler.OnLoad(Queue<object> data)
    {
        if (!SaveLoadData.CheckSavesVersion(SAVE_VERSION))
            return;

        // Calls that were held by doctors at save time return to the queue too; each then reads
        // its own data in saved order before the car is called.
        m_CallsQueue.AddRange((List<ParamedicCall>)data.Dequeue());
        if (m_CallsQueue.Any())
        {
            m_CallsQueue.Modify(c => c.OnLoad(data));
            CarIn();
        }
    }
}
