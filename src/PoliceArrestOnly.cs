/*
 * Arrests a resident without any beating or kicking. The door is opened, the cop is forced into
 * the arrest-only action, and then the cop escorts the NPC at the NPC's own speed until the NPC is
 * no longer a Settler. The call can be saved. It stores the NPC by its Data name and rebuilds its
 * state through Init on load.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PoliceArrestOnly : PoliceCall
{
  private Npc m_Npc;
  private NPCAction m_Arrest;
  private bool m_Escort;
  private UnityEngine.AI.NavMeshAgent m_NpcAgent;
  private UnityEngine.AI.NavMeshAgent m_CopAgent;
  private float m_NpcSpeed;
  private float m_CopSpeed;
  private float m_EscortUpdateDelay;
  private static float ESCORT_UPDATE_DELAY = 0.01f;
  private static float ESCORT_EPSILON = 1f;

  /// <summary>
  /// This constructor is used when a saved call is restored. The fields stay unset until OnLoad
  /// passes the found NPC to Init.
  /// </summary>
  public PoliceArrestOnly()
  {
  }

  public PoliceArrestOnly(Npc npc)
  {
    this.Init(npc);
  }

  private void Init(Npc npc)
  {
    this.m_Npc = npc;
    this.m_Arrest = BehaviourSingleton<Police>.instance.CopArrestOnlyAction;
    this.m_Escort = false;
    this.m_NpcAgent = this.m_Npc.GetComponent<UnityEngine.AI.NavMeshAgent>();
    this.m_NpcSpeed = this.m_NpcAgent.speed;
    this.m_EscortUpdateDelay = PoliceArrestOnly.ESCORT_UPDATE_DELAY;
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
      this.Cop.ForceApplyAction(this.m_Arrest, null, this.m_Npc, () =>
      {
        this.m_Escort = true;
        // The cop slows to the NPC's speed so the two move together. The cop's own speed comes
        // back when the escort ends.
        this.m_CopAgent.speed = this.m_NpcAgent.speed;
      });
    });
  }

  public override void Update()
  {
    if (this.m_Escort)
    {
      if (!this.m_Npc.Settler)
      {
        this.Complete();
        this.m_Escort = false;
        this.m_CopAgent.speed = this.m_CopSpeed;
      }
      else
      {
        this.Cop.LookAtTarget(this.m_Npc.transform);
        // Within 1 unit of the NPC the cop skips re-targeting. Beyond that distance, re-pathing
        // happens at most once every 0.01 seconds.
        if ((this.Cop.transform.position - this.m_Npc.transform.position).magnitude <= PoliceArrestOnly.ESCORT_EPSILON)
          return;
        if (this.m_EscortUpdateDelay > 0f)
        {
          this.m_EscortUpdateDelay -= Time.deltaTime;
        }
        else
        {
          this.Cop.Target = this.m_Npc.transform;
          this.Cop.UpdateNavMesh();
          this.m_EscortUpdateDelay = PoliceArrestOnly.ESCORT_UPDATE_DELAY;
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

  public override bool IsSavable()
  {
    return true;
  }

  public override void OnSave(Queue<object> data)
  {
    // A single string is written to the save, and OnLoad reads back exactly one value in the same
    // order.
    data.Enqueue(this.m_Npc.Data.name);
  }

  public override void OnLoad(Queue<object> data)
  {
    string npcDataName = (string) data.Dequeue();
    // The NPC is found again by matching Data names across every Npc in the scene, and the first
    // match is used.
    this.Init(Misc.GetAllObjectsInScene<Npc>().FirstOrDefault(n => n.Data.name.Equals(npcDataName)));
  }
}
