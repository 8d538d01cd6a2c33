/*
 * Sends a paramedic to sanitise a rented apartment. After the door opens, the paramedic finds
 * waypoints under the apartment's parent whose names match the action's WayPoints. It takes the
 * nearest valid one and runs the sanitation action there, and the action's completion completes
 * the call.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ParamedicSanitation : ParamedicCall
{
  private Apartment m_Apartment;
  private NPCAction m_Action;

  public ParamedicSanitation(Apartment apartment)
  {
    this.m_Apartment = apartment;
    this.m_Action = BehaviourSingleton<Paramedic>.instance.SanitationAction;
  }

  protected override void OnRun()
  {
    this.TryOpenDoor(this.m_Apartment, () =>
    {
      IEnumerable<string> actionWaysNames = this.m_Action.WayPoints.Select(w => w.name);
      // Waypoints are matched by GameObject name only. Any WayPoint under the apartment's parent
      // with a matching name qualifies.
      WayPoint[] matchingWaypoints = this.m_Apartment.transform.parent.GetComponentsInChildren<WayPoint>().Where(wp => actionWaysNames.Contains(wp.name)).ToArray();
      WayPoint nearest = Misc.GetNearestValid(matchingWaypoints, this.Cop.transform.position, -1);
      // When no matching valid waypoint exists, no action is applied, and the call completes at once.
      if (nearest == null)
      {
        this.Complete();
        return;
      }
      this.Cop.ApplyAction(this.m_Action, nearest.transform, null, () => this.Complete());
    });
  }

  public override void Update()
  {
    this.OnDoorUpdate();
  }

  public override bool IsAvailable()
  {
    return true;
  }

  protected override bool ShouldBeCancelled()
  {
    // The call is cancelled as soon as the apartment stops being rented.
    return !this.m_Apartment.rented;
  }
}
