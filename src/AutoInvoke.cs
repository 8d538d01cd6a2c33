/*
 * State-machine state that, while enabled, fires its UnityEvent at each late update and then sends
 * the FINISHED event. It saves only its enabled flag.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class AutoInvoke : BehaviourMachine.StateBehaviour
{
    public UnityEvent Callback;

    private void OnEnable()
    {
        
    }

    private void LateUpdate()
    {
        Callback.Invoke();
        SendEvent(BehaviourMachine.GlobalBlackboard.FINISHED);
    }

    public void OnSave(Queue<object> data)
    {
        data.Enqueue(this.enabled);
    }
    public void OnLoad(Queue<object> data)
    {
        this.enabled = (bool)data.Dequeue();
    }
}
