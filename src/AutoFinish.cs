/*
 * State-machine state that, while enabled, deactivates its state machine's GameObject at the next
 * late update. It allows no transitions and saves only its enabled flag.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AutoFinish : BehaviourMachine.StateBehaviour
{
    private void OnEnable()
    {

    }

    private void LateUpdate()
    {
        this.fsm.gameObject.SetActive(false);
    }

    public void OnSave(Queue<object> data)
    {
        data.Enqueue(this.enabled);
    }
    public void OnLoad(Queue<object> data)
    {
        this.enabled = (bool)data.Dequeue();
    }

    public override void OnValidate()
    {
        base.OnValidate();

        // Always removing index 0 clears every transition, however many were added.
        while (base.transitions.Length > 0)
        {
            base.RemoveTransitionAt(0);
        }

        color = BehaviourMachine.StateColor.Aqua;
        stateName = "AutoFinish";
    }
}
