/*
 * Runs a police arrest of a resident in two phases: first the door phase, then the escort phase.
 * In the door phase the NPC is paused and flagged as arrested, the base door logic opens the
 * apartment, and the cop is forced to beat the NPC. In the escort phase, which starts when the
 * beat action finishes, the NPC's speed decays each frame and the cop's speed is matched to it.
 * When the speed falls to the threshold, the cop kicks the NPC and the original speed is restored.
 * Update hands control to OnDoorUpdate whenever escorting is off, and the call completes once the
 * NPC is no longer a Settler.
 */
using UnityEngine;

public class PoliceArrest : PoliceCall
{
  private Npc m_Npc;
  private NPCAction m_Beat;
  private NPCAction m_Kick;
  private bool m_Escort;
  private bool m_Started;
  private UnityEngine.AI.NavMeshAgent m_NpcAgent;
  private UnityEngine.AI.NavMeshAgent m_CopAgent;
  private float m_NpcSpeed;
  private float m_CopSpeed;
  private float m_EscortUpdateDelay;
  private static float ESCORT_DEGRADATION = 0.1f;
  private static float KICK_THRESHOLD = 0.4f;
  private static float ESCORT_UPDATE_DELAY = 0.01f;
  private static float ESCORT_EPSILON = 1f;

  public PoliceArrest(Npc npc)
  {
    this.m_Npc = npc;
    this.m_Beat = BehaviourSingleton<Police>.instance.CopBeatAction;
    this.m_Kick = BehaviourSingleton<Police>.instance.CopKickAction;
    this.m_Escort = false;
    this.m_NpcAgent = this.m_Npc.GetComponent<UnityEngine.AI.NavMeshAgent>();
    // The NPC's walking speed is captured at construction so it can be restored after each kick,
    // on off-mesh links, and by the kick callback.
    this.m_NpcSpeed = this.m_NpcAgent.speed;
    this.m_EscortUpdateDelay = PoliceArrest.ESCORT_UPDATE_DELAY;
  }

  protected override void OnRun()
  {
    this.m_CopAgent = this.Cop.GetComponent<UnityEngine.AI.NavMeshAgent>();
    this.m_CopSpeed = this.m_CopAgent.speed;
    this.m_Npc.Pause();
    this.m_Npc.Arrest = true;
    this.TryOpenDoor(this.m_Npc.CurrentApatment, () =>
    {
      this.m_Npc.Resume();
      this.Cop.ForceApplyAction(this.m_Beat, null, this.m_Npc, () =>
      {
        this.m_Escort = true;
        this.m_Started = true;
      });
    });
  }

  public override void Update()
  {
    if (this.m_Escort)
    {
      // The arrest ends when the NPC stops being a Settler. At that point the cop's captured speed
      // is put back.
      if (!this.m_Npc.Settler)
      {
        this.Complete();
        this.m_Escort = false;
        this.m_CopAgent.speed = this.m_CopSpeed;
      }
      else
      {
        // The speed loses 0.1 per second. For example, starting at 3.5 it reaches the 0.4 kick
        // threshold after (3.5 - 0.4) / 0.1 = 31 seconds.
        if (this.m_NpcAgent.speed > PoliceArrest.KICK_THRESHOLD)
        {
          if (this.m_NpcAgent.isOnOffMeshLink)
          {
            // While crossing an off-mesh link the NPC moves at full speed, and the decay does not
            // apply.
            this.m_NpcAgent.speed = this.m_NpcSpeed;
          }
          else
          {
            this.m_NpcAgent.speed -= Time.deltaTime * PoliceArrest.ESCORT_DEGRADATION;
            this.m_CopAgent.speed = this.m_NpcAgent.speed;
          }
        }
        else
        {
          this.m_CopAgent.speed = this.m_CopSpeed;
          // The NPC is stopped and m_Escort is cleared, so Update runs OnDoorUpdate during the
          // kick. The kick callback restores the NPC's speed and resumes escorting, which restarts
          // the decay cycle.
          this.m_NpcAgent.speed = 0.0f;
          this.m_Escort = false;
          this.m_Npc.SetAnimatorState((int)Npc.NPCActions.Cry);
          this.Cop.ApplyAction(this.m_Kick, Misc.GetNearestValid(this.m_NpcAgent.GetComponentsInChildren<WayPoint>(), this.Cop.transform.position, -1).transform, null, () =>
          {
            this.m_NpcAgent.speed = this.m_NpcSpeed;
            this.m_Escort = true;
          });
        }
        this.Cop.LookAtTarget(this.m_Npc.transform);
        // Within 1 unit of the NPC the cop keeps its current path and does not re-target.
        if ((this.Cop.transform.position - this.m_Npc.transform.position).magnitude <= PoliceArrest.ESCORT_EPSILON)
          return;
        // Re-pathing to the NPC is limited to once per 0.01 seconds of countdown.
        if (this.m_EscortUpdateDelay > 0f)
        {
          this.m_EscortUpdateDelay -= Time.deltaTime;
        }
        else
        {
          this.Cop.Target = this.m_Npc.transform;
          this.Cop.UpdateNavMesh();
          this.m_EscortUpdateDelay = PoliceArrest.ESCORT_UPDATE_DELAY;
        }
      }
    }
    else
      this.OnDoorUpdate();
  }

  public override bool IsAvailable()
  {
    return this.m_Npc.IsAvailable();
  }

  protected override bool ShouldBeCancelled()
  {
    // Cancellation is only possible before the beat finishes. Once escorting has started, the call
    // runs until the NPC stops being a Settler.
    if (!this.m_Started)
      return !this.m_Npc.gameObject.activeSelf || this.m_Npc.Dead;
    return false;
  }
}
