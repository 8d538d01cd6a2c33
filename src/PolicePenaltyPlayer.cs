/*
 * Issues an offence to the player in a given apartment. The cop applies the offence action after
 * the door opens, and the action's callback completes the call.
 */
using UnityEngine;

public class PolicePenaltyPlayer : PoliceCall
{
  private Apartment m_Apartment;
  private NPCAction m_OffencePlayer;

  public PolicePenaltyPlayer(Apartment apartment)
  {
    this.m_Apartment = apartment;
    this.m_OffencePlayer = BehaviourSingleton<Police>.instance.CopOffencePlayerAction;
  }

  public override bool IsAvailable()
  {
    return true;
  }

  public override void Update()
  {
    this.OnDoorUpdate();
  }

  protected override void OnRun()
  {
    WayPoint doorWaypoint = this.TryOpenDoor(this.m_Apartment, () => this.Cop.ApplyAction(this.m_OffencePlayer, null, null, () => this.Complete()));
    // TryOpenDoor returns a WayPoint. When it is not null, the cop is teleported there instead of
    // walking.
    if (doorWaypoint == null)
      return;
    this.Cop.GetComponent<UnityEngine.AI.NavMeshAgent>().Warp(doorWaypoint.transform.position);
  }
}
