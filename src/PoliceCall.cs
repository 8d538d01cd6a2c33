/*
 * Defines the life cycle of a call that Police drives each frame. Run binds the call to a cop,
 * starts it once through OnRun when IsAvailable allows, and cancels it when ShouldBeCancelled
 * turns true. Complete notifies CompleteCallback subscribers before OnComplete returns the cop to
 * Police, or to Paramedic for ParamedicCall. Subclasses chain NPC actions through completion
 * callbacks, using TryOpenDoor to reach the apartment door first. PoliceSearch walks a cop past
 * props and reports found items, while PoliceRemoveProps hides one prop and can be saved and
 * restored by name.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FullSerializer;

public abstract class PoliceCall
{
    protected virtual NPCAction OpenDoorAction { get { return BehaviourSingleton<Police>.instance.CopOpenDoorAction; } }
    protected WayPoint TryOpenDoor(Apartment apartment, Action callback)
    {
        // There is no door walk when there is no apartment, when the cop is already inside it, or
        // when it has no child waypoint named outside_way_point; in each of those cases the
        // callback runs at once. Returns the waypoint used, or null.
        var way_point = (apartment == null || Cop.CurrentApatment == apartment) ? null : apartment.GetComponentsInChildren<WayPoint>().FirstOrDefault(w => w.name == "outside_way_point");
        if (way_point)
        {
            Cop.ApplyAction(OpenDoorAction, way_point.transform, null, () =>
            {
                callback();
            });
        }
        else
            callback();

        return way_point;
    }


    protected void OnDoorUpdate()
    {
        // Ends the open-door action early once the target's door looks open, so the cop does not
        // wait out the whole action.
        if (Cop.CurrentAction == OpenDoorAction && ! Cop.IsKeepGoing())
        {
            if (Cop.Target.GetComponentInParent<Door>().IsVisualOpened())
                Cop.ForceActionComplete(null);
        }
    }

    protected abstract void OnRun();    
    public event Action<PoliceCall> CompleteCallback;
    
    bool m_Run = false;
    /// <summary>
    /// Called every frame with the cop holding this call. OnRun runs at most once, and only when
    /// the call is not cancelled and IsAvailable is true. A cancellation completes the call, which
    /// passes the cop on through OnComplete.
    /// </summary>
    public bool Run(Npc cop)
    {
        Cop = cop;
        if (!m_Run && !Cancelled && IsAvailable())
        {
            m_Run = true;
            OnRun();
        }

        if (!Cancelled && ShouldBeCancelled())
        {
            m_Run = false;
            Cancelled = true;
            Complete();
        }

        return m_Run;
    }

    /// <summary>
    /// Subscribers are cleared after one invocation, so a later Complete does not notify them
    /// again, but OnComplete still runs each time.
    /// </summary>
    protected void Complete()
    {
        if (CompleteCallback != null)
        {
            CompleteCallback(this);
            CompleteCallback = null;
        }
        OnComplete();
    }

    protected virtual void OnComplete()
    {
        BehaviourSingleton<Police>.instance.EventCompleted(this);
    }

    /// <summary>
    /// Not serialized; only Run sets it.
    /// </summary>
    [fsIgnore]
    public bool Cancelled { get; private set; }

    [fsIgnore]
    public Npc Cop { get; private set; }

    public abstract void Update();
    public abstract bool IsAvailable();
    protected virtual bool ShouldBeCancelled()
    {
        return false;
    }

    /// <summary>
    /// Only calls returning true are written by Police.OnSave.
    /// </summary>
    public virtual bool IsSavable()
    {
        return false;
    }

    public virtual void OnSave(Queue<object> data)
    {
    }
    
    public virtual void OnLoad(Queue<object> data)
    {
    }
}

/// <summary>
/// Base for paramedic calls: they use the paramedic's door action and report completion to
/// Paramedic instead of Police.
/// </summary>
public abstract class ParamedicCall : PoliceCall
{
    protected override NPCAction OpenDoorAction
    {
        get
        {
            return BehaviourSingleton<Paramedic>.instance.OpenDoorAction;
        }
    }

    protected override void OnComplete()
    {
        BehaviourSingleton<Paramedic>.instance.EventCompleted(this);
    }
}

public class PoliceSearch : PoliceCall
{
    NPCAction m_Search;
    NPCAction m_Find;

    Apartment m_Apartment;
    InventoryItemBase[] m_Items;

    int m_FindItems;
    public event Action<Npc,InventoryItemBase> FindItem;

    public PoliceSearch(Apartment apartment,InventoryItemBase[] items)
    {
        m_Apartment = apartment;
        m_Items = items;

        m_Search = BehaviourSingleton<Police>.instance.CopSearchAction;
        m_Find = BehaviourSingleton<Police>.instance.CopFindAction;
    }

    protected override void OnRun()
    {
        // Only props on layer 0 are searched.
        var props = m_Apartment.GetProps().Where(p=>p.gameObject.layer==0).ToArray();

        int index = 0;
        Action next_action = null;
        // next_action calls itself from each action's completion callback, walking the props one
        // at a time in array order; after the last prop, it completes the call.
        next_action = () =>
        {
            if (index < props.Count())
            {
                var p = props[index++];
                Cop.ApplyAction(m_Search, Misc.GetNearestValid(p.GetComponentsInChildren<WayPoint>(), Cop.transform.position).transform, null, () =>
                {
                    // Only the first listed item present in this prop is reported.
                    var item = m_Items.FirstOrDefault(it => p.Inventory.Find(it.name));
                    if (item)
                    {
                        m_Find.SetBubbleIcon(item.icon);
                        Cop.ApplyAction(m_Find,null,null, () =>
                        {
                            next_action();
                        });

                        // Reported against the apartment's first roomer, before the find action
                        // has finished.
                        FindItem(m_Apartment.roomers[0], item);
                    }
                    else
                        next_action();
                });                
            }
            else
                Complete();
        };

        TryOpenDoor(m_Apartment, next_action);
    }

    public override void Update()
    {
        OnDoorUpdate();
    }

    public override bool IsAvailable()
    {
        return true;
    }

    /// <summary>
    /// Renovation or a lost tenant aborts the search through Run.
    /// </summary>
    protected override bool ShouldBeCancelled()
    {
        return !m_Apartment.repaired || !m_Apartment.rented;
    }
}

public class PoliceRemoveProps : PoliceCall
{
    Apartment m_Apartment;

    NPCAction m_Search;

    SearchableProps m_Props;
    Npc m_Npc;
    NPCAction[] m_NpcActions;

    /// <summary>
    /// Leaves every field unset; OnLoad fills them for a call restored from a save.
    /// </summary>
    public PoliceRemoveProps()
    {
    }

    public PoliceRemoveProps(Apartment apartment, SearchableProps props, NPCData npcData, NPCAction[] npcActions)
    {
        m_Apartment = apartment;
        m_Props = props;
        // m_Npc stays null when no NPC has this data, which ShouldBeCancelled checks for.
        m_Npc = Npc.GetAllNpcs().FirstOrDefault(n => n.Data == npcData);
        m_NpcActions = npcActions;
    }

    protected override void OnRun()
    {
        m_Search = BehaviourSingleton<Police>.instance.CopSearchAction;

        Action action = () =>
        {
            Cop.ApplyAction(m_Search,
                Misc.GetNearestValid(m_Props.GetComponentsInChildren<WayPoint>(), Cop.transform.position).transform,
                null,
                () =>
                {
                    m_Props.gameObject.SetActive(false);
                    Complete();
                });
        };
        TryOpenDoor(m_Apartment, action);
    }

    public override void Update()
    {
        OnDoorUpdate();
    }

    /// <summary>
    /// Available exactly when not cancellable. A call that should be cancelled is therefore never
    /// started, and Run then cancels and completes it.
    /// </summary>
    public override bool IsAvailable()
    {
        return !ShouldBeCancelled();
    }

    protected override bool ShouldBeCancelled()
    {
        // Cancelled when the apartment is unrepaired or unrented, when the prop is already
        // inactive, or when the NPC is busy with one of the given actions.
        return !m_Apartment.repaired || !m_Apartment.rented || !m_Props.gameObject.activeSelf || (m_Npc!=null && m_NpcActions!=null && m_NpcActions.Contains(m_Npc.CurrentAction));
    }

    public override bool IsSavable()
    {
        return true;
    }
    
    /// <summary>
    /// Writes four entries in a fixed order. A missing NPC or action list is written as the
    /// placeholder "save skipped", so OnLoad always has four entries to read.
    /// </summary>
    public override void OnSave(Queue<object> data)
    {
        data.Enqueue(m_Apartment.m_Settings.name);
        data.Enqueue(m_Props.m_Settings.name);
        data.Enqueue(m_Npc!=null?m_Npc.Data.name:"save skipped");
        data.Enqueue(m_NpcActions==null?new string[] { "save skipped" }: m_NpcActions.Select(a=>a.name).ToArray());
    }
    
    public override void OnLoad(Queue<object> data)
    {
        var apartment = (string)data.Dequeue();
        var props = (string)data.Dequeue();
        var npc = (string)data.Dequeue();
        var actions = (string[])data.Dequeue();

        // Everything is looked up again by name; a placeholder is looked up like any other name.
        m_Apartment = Apartment.GetAllApartments().FirstOrDefault(a => a.m_Settings.name == apartment);
        m_Props = m_Apartment.GetProps().FirstOrDefault(p => p.m_Settings.name == props);
        m_Npc = Npc.GetAllNpcs().FirstOrDefault(n => n.Data.name == npc);
        m_NpcActions = actions.Select(actionName => NPCAction.AllNpcActions.FirstOrDefault(a => a.name == actionName)).ToArray();
    }
}
