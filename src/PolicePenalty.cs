/*
 * Applies a given penalty action to a resident. The NPC is paused while the cop opens the
 * apartment door and resumes once it is open. The cop is then forced into the penalty action,
 * whose callback completes the call.
 */
using UnityEngine;

public class PolicePenalty : PoliceCall
{
  private Npc m_Npc;
  private NPCAction m_Penalty;

  public PolicePenalty(Npc npc, NPCAction penalty)
  {
    this.m_Npc = npc;
    this.m_Penalty = penalty;
  }

  protected override void OnRun()
  {
    this.m_Npc.Pause();
    this.TryOpenDoor(this.m_Npc.CurrentApatment, () =>
    {
      this.m_Npc.Resume();
      this.Cop.ForceApplyAction(this.m_Penalty, null, this.m_Npc, () => this.Complete());
    });
  }

  public override void Update()
  {
    this.OnDoorUpdate();
  }

  public override bool IsAvailable()
  {
    return this.m_Npc.IsAvailable();
  }
}
