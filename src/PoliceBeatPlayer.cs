/*
 * Beats the player in a given apartment. When the beat action ends, a bill for the configured
 * HealthCost is shown, the player is moved out of the cop's current apartment, and the call
 * completes. As with other player calls, the cop is warped to the WayPoint returned by TryOpenDoor
 * if one exists.
 */
using UnityEngine;

public class PoliceBeatPlayer : PoliceCall
{
  private Apartment m_Apartment;
  private Player m_Player;
  private NPCAction m_BeatPlayer;

  public PoliceBeatPlayer(Apartment apartment)
  {
    this.m_Apartment = apartment;
    this.m_Player = BehaviourSingleton<Player>.instance;
    this.m_BeatPlayer = BehaviourSingleton<Police>.instance.CopBeatPlayerAction;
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
    WayPoint doorWaypoint = this.TryOpenDoor(this.m_Apartment, () => this.Cop.ApplyAction(this.m_BeatPlayer, null, null, () =>
    {
      // The bill amount is taken from GameSettings.HealthCost.
      BehaviourSingleton<SceneGui>.instance.GetComponentInChildren<BillWindow>(true).Show("$10923", BalanceSingleton<GameSettings>.instance.HealthCost);
      BehaviourSingleton<Player>.instance.MoveFromApartment(this.Cop.CurrentApatment);
      this.Complete();
    }));
    if (doorWaypoint == null)
      return;
    this.Cop.GetComponent<UnityEngine.AI.NavMeshAgent>().Warp(doorWaypoint.transform.position);
  }
}
