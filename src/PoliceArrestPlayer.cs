/*
 * Arrests the player. After the door opens and the beat ends, several things happen: the camera
 * locks onto the cop, the player's movement is locked, and the player is given the escort action
 * toward the Police PlayerWaypoint. Update then keeps the cop re-pathing toward the player. When
 * dontFire is true the call completes right after the beat. Otherwise the FiredWindow is shown
 * instead.
 */
using UnityEngine;

public class PoliceArrestPlayer : PoliceCall
{
  private Apartment m_Apartment;
  private Player m_Player;
  private NPCAction m_BeatPlayer;
  private PlayerAction m_PlayerEscort;
  private bool m_Escort;
  private float m_EscortUpdateDelay;
  private bool m_DontFire;
  private static float ESCORT_UPDATE_DELAY = 0.01f;
  /// <summary>
  /// The escort distance here is 0.5, tighter than the 1 used for escorting NPCs.
  /// </summary>
  private static float ESCORT_EPSILON = 0.5f;

  public PoliceArrestPlayer(Apartment apartment, bool dontFire = false)
  {
    this.m_Apartment = apartment;
    this.m_Player = BehaviourSingleton<Player>.instance;
    this.m_BeatPlayer = BehaviourSingleton<Police>.instance.CopBeatPlayerAction;
    this.m_PlayerEscort = BehaviourSingleton<Police>.instance.PlayerEscortAction;
    this.m_EscortUpdateDelay = PoliceArrestPlayer.ESCORT_UPDATE_DELAY;
    this.m_DontFire = dontFire;
  }

  public override bool IsAvailable()
  {
    return true;
  }

  public override void Update()
  {
    if (this.m_Escort)
    {
      this.Cop.LookAtTarget(this.m_Player.transform);
      if ((this.Cop.transform.position - this.m_Player.transform.position).magnitude <= PoliceArrestPlayer.ESCORT_EPSILON)
        return;
      if (this.m_EscortUpdateDelay > 0f)
      {
        this.m_EscortUpdateDelay -= Time.deltaTime;
      }
      else
      {
        // On each re-path the player's agent takes the cop's speed, so the two stay in step.
        this.m_Player.GetComponent<UnityEngine.AI.NavMeshAgent>().speed = this.Cop.GetComponent<UnityEngine.AI.NavMeshAgent>().speed;
        this.Cop.Target = this.m_Player.transform;
        this.Cop.UpdateNavMesh();
        this.m_EscortUpdateDelay = PoliceArrestPlayer.ESCORT_UPDATE_DELAY;
      }
    }
    else
      this.OnDoorUpdate();
  }

  protected override void OnRun()
  {
    WayPoint doorWaypoint = this.TryOpenDoor(this.m_Apartment, () => this.Cop.ApplyAction(this.m_BeatPlayer, null, null, () =>
    {
      // The camera follows the cop's anchor, and dragging stays locked until the break-free
      // callback passes null and unlocks it.
      RTSCameraController.instance.SetTarget(this.Cop.Anchor);
      RTSCameraController.instance.LockDrag = true;
      this.m_Escort = true;
      this.m_Player.LockMovement();
      // With dontFire the call completes at once, while the escort flag and the player's escort
      // action both stay active.
      if (this.m_DontFire)
        this.Complete();
      else
        FiredWindow.Show(112);
      Transform waypoint = BehaviourSingleton<Police>.instance.PlayerWaypoint.transform;
      System.Action breakFreeAction = () =>
      {
        RTSCameraController.instance.SetTarget(null);
        RTSCameraController.instance.LockDrag = false;
      };
      // Escort order: the waypoint comes first, then the escort action, then the break-free
      // callback; the final callback is null.
      this.m_Player.ApplyAction(waypoint, this.m_PlayerEscort, breakFreeAction, null);
    }));
    if (doorWaypoint == null)
      return;
    this.Cop.GetComponent<UnityEngine.AI.NavMeshAgent>().Warp(doorWaypoint.transform.position);
  }
}
