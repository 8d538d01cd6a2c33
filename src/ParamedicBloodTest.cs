/*
 * Sends a paramedic to blood-test a resident. It does not open a door: OnRun applies a fresh
 * blood-test social action aimed at the NPC's Data, and Update does nothing. When the call
 * completes, it notifies the quest system of a BloodTestCondition for that NPC. The call can be
 * saved and stores the NPC by its Data name.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ParamedicBloodTest : ParamedicCall
{
  private Npc m_Npc;
  private NPCSocialAction m_Action;

  public ParamedicBloodTest()
  {
  }

  public ParamedicBloodTest(Npc npc)
  {
    this.m_Npc = npc;
  }

  protected override void OnRun()
  {
    // A new action instance is fetched on every run and given a persistent target, so it follows
    // the NPC rather than a fixed point.
    this.m_Action = BehaviourSingleton<Paramedic>.instance.NewBloodTestAction;
    this.m_Action.FindTarget = new NPCPersistenTarget() { NPCTarget = this.m_Npc.Data };
    this.Cop.ApplyAction(this.m_Action, null, null, () => this.Complete());
  }

  public override void Update()
  {
  }

  public override bool IsAvailable()
  {
    return this.m_Npc.IsAvailable();
  }

  protected override bool ShouldBeCancelled()
  {
    return !this.m_Npc.gameObject.activeSelf;
  }

  protected override void OnComplete()
  {
    base.OnComplete();
    // The base completion runs first, then the quest condition is raised with the NPC and -1.
    BehaviourSingleton<QuestManager>.instance.InvokeCondition<BloodTestCondition>(this.m_Npc, -1);
  }

  public override bool IsSavable()
  {
    return true;
  }

  public override void OnSave(Queue<object> data)
  {
    data.Enqueue(this.m_Npc.Data.name);
  }

  public override void OnLoad(Queue<object> data)
  {
    string npcDataName = (string) data.Dequeue();
    // Loading only restores m_Npc. The action is built later, in OnRun.
    this.m_Npc = Misc.GetAllObjectsInScene<Npc>().FirstOrDefault(n => n.Data.name.Equals(npcDataName));
  }
}
