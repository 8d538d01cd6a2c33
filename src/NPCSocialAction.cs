/*
 * An NPCAction that involves a partner. FindPartner delegates to FindTarget. TryPartner finds
 * waypoints and then makes the partner apply SocialAction with this npc. A partner is claimed only
 * if it is available and a waypoint is found. Its current action must also have lower priority, or
 * it must not be keep-going.
 */
using System;
using FullInspector;
using UnityEngine;
using UnityEngine.Events;

public class NPCSocialAction : NPCAction
{
    [InspectorHeader("Social settings")]
    [InspectorMargin(8)]

    // State of NPC partner
    public Npc.NPCActions WaitState;

    // Action for partner
    public NPCAction SocialAction;

    public NPCTarget FindTarget = new NPCFindTarget();

    public override Npc FindPartner(Npc _this)
    {
        return FindTarget != null ? FindTarget.FindNpc(_this) : null;
    }

    public override bool TryPartner(Npc _this, Npc _partner)
    {
        // With no social action the action runs alone, so any partner, including none, is
        // accepted.
        if (SocialAction == null)
            return true;

        if (_partner == null || !_partner.IsAvailable())
            return false;

        // Find WayPoint for partner
        // If the WayPoints property is empty, we assume that action has it's own behavior (e.g. idle rest)
        if (WayPoints == null || WayPoints.Length == 0)
        {
            // The actor heads for the nearest valid waypoint among the partner's child waypoints.
            var point = _partner.transform.GetComponentsInChildren<WayPoint>()
                                          .GetNearestValid(_this.transform.position, _this);
            if (point != null)
            {
                _this.Target = point.transform;
            }
            else
            {
                return false;
            }
        }
        else
        {
            // Find waypoint for this and partner action
            if (_this.FindWaypoint(this) == null || _partner.FindWaypoint(SocialAction) == null)
                return false;
        }


        // Start internal social logic
        // Check internal npc states
        if (_partner.CurrentAction)
        {
            // A strictly higher priority preempts the partner's action. For example, 5 over 3
            // forces it, while 3 against 3 applies only if the partner is not keep-going and
            // otherwise ends in false.
            if (SocialAction.Priority > _partner.CurrentAction.Priority)
            {
                return _partner.ForceApplyAction(SocialAction, null, _this);

            }
            else if (!_partner.IsKeepGoing())
            {
                return _partner.ApplyAction(SocialAction, _this);
            }
        }
        else
        {
            return _partner.ApplyAction(SocialAction, _this);
        }

        return false;
    }

    protected override void OnValidate()
    {
        base.OnValidate();

        if (SocialAction == null)
            return;

        // Warns when SocialAction is itself an NPCSocialAction, which would chain partner lookups.
        var partnerAction = SocialAction as NPCSocialAction;

        if (partnerAction != null)
            Debug.LogWarning(name + ": Partner's action MUST be NPCAction.");
    }
}
