/*
 * Removes a dead resident's body. After the door opens, the cop is forced into the remove-body
 * action at the body's nearest valid child WayPoint. When that action finishes, the body is moved
 * out and disabled, and the call completes.
 */
using UnityEngine;

public class PoliceRemoveBody : PoliceCall
{
  private Npc m_Npc;
  private NPCAction m_RemoveBody;

  public PoliceRemoveBody(Npc body)
  {
    this.m_Npc = body;
    this.m_RemoveBody = BehaviourSingleton<Police>.instance.CopRemoveBody;
  }

  public override bool IsAvailable()
  {
    // The call is always reported as available, whatever state the body is in.
    return true;
  }

  public override void Update()
  {
    this.OnDoorUpdate();
  }

  protected override void OnRun()
  {
    this.TryOpenDoor(this.m_Npc.CurrentApatment, () => this.Cop.ForceApplyAction(this.m_RemoveBody, Misc.GetNearestValid(this.m_Npc.GetComponentsInChildren<WayPoint>(), this.Cop.transform.position, -1).transform, null, () =>
    {
      new NPCCallbacks.NPCMoveOut().Run(this.m_Npc, null);
      new NPCCallbacks.NPCDisable().Run(this.m_Npc, null);
      this.Complete();
    }));
  }
}
