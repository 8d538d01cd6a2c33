/*
 * Runs the police as a singleton that queues calls, brings a car of cops in, gives each cop one
 * call at a time and sends the car away once every cop has walked back with nothing left to do.
 * Each Start method builds a call, queues it through AddCall and calls CarIn. Update drives each
 * assigned call through Run and Update, and calls CarIn again whenever calls are waiting while the
 * car is away. A finished call reports back through EventCompleted, and FindNextCall then gives
 * that cop the next queued call or walks it to the car, which feeds CarOut. Dialogue commands and
 * save/load feed the same queue.
 */
using UnityEngine;
using UnityEngine.AI;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Yarn.Unity.Example;
using FullSerializer;
using Random = UnityEngine.Random;

public class Police : BehaviourSingleton<Police>, SaveLoadHandler
{
    /// <summary>
    /// Point where every cop is placed when the car arrives.
    /// </summary>
    public WayPoint PoliceWaypoint;
    public WayPoint PlayerWaypoint;

    /// <summary>
    /// Every cop here gets an entry in m_Calls in Start, because Update, CarIn and FindNextCall
    /// read m_Calls[cop] by indexer.
    /// </summary>
    public Npc[] Cops;

    public PoliceCar Car;

    public NPCAction CopOpenDoorAction;
    public NPCAction CopSearchAction;
    public NPCAction CopFindAction;
    public NPCAction CopBeatAction;
    public NPCAction CopKickAction;
    public NPCAction CopGotoCarAction;
    public NPCAction NpcEscortAction;
    public NPCAction CopRemoveBody;
    public NPCAction CopPenaltyNpc;
    public NPCAction CopPenaltyKickNpc;
    public NPCAction CopBeatPlayerAction;
    public NPCAction CopOffencePlayerAction;
    public NPCAction CopArrestOnlyAction;
    public PlayerAction PlayerEscortAction;

    Apartment[] m_Apartments;

    /// <summary>
    /// The call each cop is working on, or null when it has none; FindNextCall moves calls here
    /// from the head of m_CallQueue.
    /// </summary>
    Dictionary<Npc, PoliceCall> m_Calls = new Dictionary<Npc, PoliceCall>();
    /// <summary>
    /// Waiting calls, head first. AddCall keeps available calls ahead of unavailable ones, and
    /// FindNextCall always takes index 0.
    /// </summary>
    List<PoliceCall> m_CallQueue = new List<PoliceCall>();

    /// <summary>
    /// Cops still on duty while the car is parked. It is set to Cops.Length on arrival, raised by
    /// CarIn for each idle cop it puts back to work, and lowered by CarOut; the car leaves at zero.
    /// Example with two cops and an empty queue: both walk back, 2 becomes 1 and then 0, and the
    /// second arrival sends the car off.
    /// </summary>
    int m_CarOut;
    /// <summary>
    /// Raised when the cops vanish and the car starts driving away.
    /// </summary>
    public event Action PoliceCarOut;

    /// <summary>
    /// Null entries mark every cop as idle before any call exists.
    /// </summary>
    void Start()
    {
        m_Apartments = Apartment.GetAllApartments();
        foreach (var cop in Cops)
            m_Calls[cop] = null;

        // The handler is static-event based, so OnDestroy removes it again.
        ExampleDialogueUI.CommandEvent += OnDialogCommand;
    }

    void OnDestroy()
    {
        ExampleDialogueUI.CommandEvent -= OnDialogCommand;
    }

    public PoliceSearch StartSearch(Apartment apartments, InventoryItemBase[] items)
    {
        var search = new PoliceSearch(apartments, items);
        AddCall(search);
        CarIn();
        return search;
    }

    public PoliceRemoveProps StartRemoveProps(Apartment apartments, SearchableProps props, NPCData npcData, NPCAction[] npcActions)
    {
        var rp = new PoliceRemoveProps(apartments, props, npcData, npcActions);
        AddCall(rp);
        CarIn();
        return rp;
    }

    public PoliceArrest StartArrest(Npc npc)
    {
        var arrest = new PoliceArrest(npc);
        AddCall(arrest);
        CarIn();
        return arrest;
    }

    public PoliceArrestOnly StartArrestOnly(Npc npc)
    {
        var arrest = new PoliceArrestOnly(npc);
        AddCall(arrest);
        CarIn();
        return arrest;
    }

    public PoliceArrestPlayer StartArrestPlayer(Apartment apartment, bool dontFire = false)
    {
        var arrest = new PoliceArrestPlayer(apartment, dontFire);
        AddCall(arrest);
        CarIn(true);
        return arrest;
    }

    /// <summary>
    /// Allows only one player penalty at a time, counting queued and running ones; returns null
    /// otherwise, so callers must handle null.
    /// </summary>
    public PolicePenaltyPlayer StartPenaltyPlayer(Apartment apartment)
    {
        if (GetCallsCount<PolicePenaltyPlayer>() > 0)
            return null;

        var playerPenalty = new PolicePenaltyPlayer(apartment);
        AddCall(playerPenalty);
        CarIn(true);
        return playerPenalty;
    }

    public PoliceBeatPlayer StartBeatPlayer(Apartment apartment)
    {
        var beat = new PoliceBeatPlayer(apartment);
        AddCall(beat);
        CarIn(true);
        return beat;
    }

    public PolicePenalty StartPenalty(Npc npc)
    {
        var penalty = new PolicePenalty(npc, CopPenaltyNpc);
        AddCall(penalty);
        CarIn();
        return penalty;
    }

    public PolicePenalty StartPenaltyKick(Npc npc)
    {
        var penalty = new PolicePenalty(npc, CopPenaltyKickNpc);
        AddCall(penalty);
        CarIn();
        return penalty;
    }

    /// <summary>
    /// Counts queued and assigned calls of type T; idle cops' null entries fail the type test and
    /// are not counted.
    /// </summary>
    public int GetCallsCount<T>() where T:PoliceCall
    {
        return m_CallQueue.Concat(m_Calls.Select(c=>c.Value)).Count(c => c is T);
    }

    /// <summary>
    /// Completion hook for every PoliceCall; it frees the call's cop and hands it the next queued
    /// call.
    /// </summary>
    public void EventCompleted(PoliceCall search)
    {
        FindNextCall(search.Cop);
    }

    public PoliceRemoveBody StartRemoveBody(Npc npc)
    {
        var removebody = new PoliceRemoveBody(npc);
        AddCall(removebody);
        CarIn();
        return removebody;
    }

    /// <summary>
    /// Free means the car is away and can be called, InAction means it is driving in or out, and
    /// IsHere means it is parked with the cops out.
    /// </summary>
    enum CarStates
    {
        Free,
        InAction,
        IsHere
    }
    CarStates m_CarStates;

    void AddCall(PoliceCall call)
    {
        m_CallQueue.Add(call);
        // The comparison is reversed, so calls whose IsAvailable is true sort first. List.Sort is
        // not stable, so calls of equal availability may change order.
        m_CallQueue.Sort((c1, c2) => c2.IsAvailable().CompareTo(c1.IsAvailable()));
    }

    /// <summary>
    /// With the car parked, this puts idle cops to work at once. With the car away, it drives the
    /// car in, and the arrival callback deploys every cop. While the car is driving, it does
    /// nothing, and Update retries once the state is Free.
    /// </summary>
    void CarIn(bool force = false)
    {
        if (m_CarStates == CarStates.IsHere)
        {
            foreach (var cop in Cops)
            {
                if (m_Calls[cop] == null)
                {
                    // The cop counts as back on duty before FindNextCall, which may send it
                    // straight back to the car.
                    ++m_CarOut;
                    FindNextCall(cop);
                }
            }
        }

        if (m_CarStates != CarStates.Free)
            return;

        m_CarStates = CarStates.InAction;
        Car.RaceIn(() =>
        {
            foreach (var cop in Cops)
            {
                // Cops are repositioned, made visible and given their NavMeshAgent back before
                // they receive calls.
                cop.transform.position = PoliceWaypoint.transform.position;
                cop.SetAlpha(1);
                cop.gameObject.SetActive(true);
                cop.GetComponent<NavMeshAgent>().enabled = true;
            }

            m_CarStates = CarStates.IsHere;
            foreach (var cop in Cops)
                FindNextCall(cop);

            // Set after the FindNextCall loop, so this overwrites any count changes made while the
            // cops were being assigned.
            m_CarOut = Cops.Length;
        }, force);

        MusicPlayer.instance.PlayPoliceTrack();
    }

    void CarOut()
    {
        // Short-circuit: m_CarOut is only decremented while the car is parked, and only the last
        // returning cop gets past this check.
        if (m_CarStates != CarStates.IsHere || --m_CarOut > 0)
            return;

        m_CarStates = CarStates.InAction;
        foreach (var cop in Cops)
        {
            cop.SetAlpha(0);
            cop.gameObject.SetActive(false);
            cop.GetComponent<NavMeshAgent>().enabled = false;
        }

        // State goes back to Free only when the drive-out finishes, so queued calls wait for that
        // before CarIn brings the car again.
        Car.RaceOut(() =>
        {
            m_CarStates = CarStates.Free;
        });

        if (PoliceCarOut != null)
            PoliceCarOut();

        MusicPlayer.instance.PlayNormalTrack();
    }

    /// <summary>
    /// Stops the cop's current action and queue, then assigns the head call or sends the cop back
    /// to the car.
    /// </summary>
    void FindNextCall(Npc cop)
    {
        cop.ForceActionComplete(cop.CurrentAction);
        cop.ClearActionsQueue();

        if (m_CallQueue.Count > 0)
        {
            var next_call = m_CallQueue.First();
            m_CallQueue.RemoveAt(0);
            // An unavailable call is still assigned; the cop waits at the car until Run finds the
            // call available.
            if (!next_call.IsAvailable())
                cop.ApplyAction(CopGotoCarAction);

            m_Calls[cop] = next_call;
        }
        else
        {
            m_Calls[cop] = null;
            // Walking back is the only way a cop leaves duty; arriving at the car runs CarOut.
            cop.ApplyAction(CopGotoCarAction, null, null, () =>
            {
                CarOut();
            });
        }
    }

    /// <summary>
    /// Both OnSave and OnLoad return without touching the queue when the version check fails, which
    /// keeps the two sides in step.
    /// </summary>
    static readonly string SAVE_VERSION = "2.3";

    /// <summary>
    /// Searches an apartment for the given items. If any found item is forbidden and the NPC still
    /// exists, it queues an arrest and reports the outcome through punishment. If the NPC is gone
    /// by then, punishment is never called.
    /// </summary>
    public PoliceSearch StartReportSearch(Apartment apartment, Npc npc, InventoryItemBase[] items, Action<bool, ReportResult.NpcPunishment> punishment)
    {
        var search = StartSearch(apartment, items);
        var remove_items = new List<InventoryItemBase>();
        search.FindItem += (Npc n, InventoryItemBase i) =>
        {
            if (BehaviourSingleton<Directives>.instance.IsItemForbidden(i))
                remove_items.Add(i);
        };

        // Complete runs this before OnComplete, so the punishment call is queued before the
        // searching cop looks for its next call.
        search.CompleteCallback += delegate (PoliceCall c)
        {
            if (npc)
            {
                if (remove_items.Count>0)
                {
                    PoliceCall punish;
                    // Adults get PoliceArrest; every other NPC kind gets PoliceArrestOnly.
                    if (npc.Data.NpcKind == NPCData.NPCKind.Adult)
                    punish = new PoliceArrest(npc);
                    else
                    punish = new PoliceArrestOnly(npc);

                    AddCall(punish);
                    // Forbidden items are taken from the apartment's props and out box only after
                    // the punishment call has finished.
                    punish.CompleteCallback += delegate (PoliceCall cl)
                    {
                        Misc.Modify(
                            apartment.GetComponentsInChildren<SearchableProps>(),
                        (p) => { p.Inventory.Remove(remove_items.ToArray(), false); }
                        );

                        if (apartment.m_OutBox)
                            apartment.m_OutBox.GetComponent<SearchableProps>().Inventory.Remove(remove_items.ToArray(), false);

                        punishment(true, ReportResult.NpcPunishment.Arrest);
                    };
                }
                else
                    punishment(false, ReportResult.NpcPunishment.None);
            }          
        };

        return search;
    }

    public void StartGlobalSearch()
    {
        var apartments = Apartment.GetAllApartments();

        // Covers rented apartments numbered 1 to 9. Each one gets its own search and, if a
        // forbidden item turns up, an arrest of the NPC reported by the last FindItem.
        Misc.Modify(apartments.Where(a => a.rented && a.number > 0 && a.number < 10), (a) =>
        {
            Npc founded = null;

            var search = StartSearch(a,BehaviourSingleton<Directives>.instance.GetForbiddenItems());
            var arrest = false;
            search.FindItem += (Npc n,InventoryItemBase i) =>
            {
                founded = n;
                if (BehaviourSingleton<Directives>.instance.IsItemForbidden(i))
                    arrest = true;
            };

            search.CompleteCallback += (PoliceCall c) =>
            {
                if (founded)
                {
                    if (arrest)
                        AddCall(new PoliceArrest(founded));
                }
            };
        }
        );
    }

    /// <summary>
    /// Run starts a call once it is available and reports whether it is running; only running calls
    /// get their per-frame Update.
    /// </summary>
    void Update()
    {
        foreach (var c in Cops)
        {
            var call = m_Calls[c];
            if (call != null)
            if (call.Run(c))
                call.Update();
        }

        // Picks up calls queued while the car was away, including those added by completion
        // callbacks.
        if (m_CarStates == CarStates.Free && m_CallQueue.Count > 0)
            CarIn();
    }

    /// <summary>
    /// Handles the police dialogue command; args[0] selects the action and args[1] the target,
    /// either player or an NPC data name.
    /// </summary>
    void OnDialogCommand(string command, string[] args)
    {
        if (command != "police")
            return;

        if (args[0] == "arrest")
        {
            if (args[1] == "player")
            {
                // Inserting at the head skips AddCall's sort, and FindNextCall on the cop being
                // spoken to makes it drop its current action and take this call at once.
                if (BehaviourSingleton<Player>.instance.Interlocutor.CompareTag("Cop"))
                { m_CallQueue.Insert(0, new PoliceArrestPlayer(null)); FindNextCall(BehaviourSingleton<Player>.instance.Interlocutor); } // his walk back to the car gives way
                else
                    StartArrestPlayer(null);

                return;
            }
        }
        else
         if (args[0] == "beat")
        {
            if (args[1] == "player")
            {
                if (BehaviourSingleton<Player>.instance.Interlocutor.CompareTag("Cop"))
                { m_CallQueue.Insert(0, new PoliceBeatPlayer(null)); FindNextCall(BehaviourSingleton<Player>.instance.Interlocutor); } // his walk back to the car gives way
                else
                    StartBeatPlayer(null);

                return;
            }
        }
        else
        if (args[0] == "arrestonly")
        {
            // The player target is accepted here, but nothing is done for it.
            if (args[1] == "player")
            {                
                return;
            }

            var npc = Npc.GetAllNpcs().FirstOrDefault(n=>n.Data.name==args[1]);
            if (npc)
                StartArrestOnly(npc);
            else
                Debug.Log("Command arrest_only cannot find npc "+args[1]);

            return;
        }
        else
        if (args[0] == "kickout")
        {
            // Moves the player out of the apartment they are currently in.
            BehaviourSingleton<Player>.instance.MoveFromApartment(BehaviourSingleton<Player>.instance.CurrentApartment);
        }

    }


    /// <summary>
    /// Writes the list of savable calls first, then each call's own data in the same order, which
    /// OnLoad relies on.
    /// </summary>
    void SaveLoadHandler.OnSave(Queue<object> data)
    {   
        if (!SaveLoadData.CheckSavesVersion(SAVE_VERSION))        
            return;

        // Calls in progress are saved alongside queued ones; on load, all of them go back into the
        // queue.
        var calls = m_CallQueue.Concat(m_Calls.Values).Where(c=>c!=null && c.IsSavable()).ToList();
        data.Enqueue(calls);
        Misc.Modify(calls, (c) => c.OnSave(data));        
    }
    
    void SaveLoadHandler.OnLoad(Queue<object> data)
    {        
        if (!SaveLoadData.CheckSavesVersion(SAVE_VERSION))        
            return;

        // Restored calls skip AddCall's sort and keep their saved order; each then reads its own
        // data in that order before CarIn brings the car.
        m_CallQueue.AddRange((List<PoliceCall>)data.Dequeue());
        if (m_CallQueue.Any())
        {
            Misc.Modify(m_CallQueue, (c) => c.OnLoad(data));
            CarIn();
        }
    }

    string SaveLoadHandler.HandlerID()
    {
        return SaveLoadManager.GetUID(gameObject);
    }
}
