/*
 * Pairs an NPCAction with a UnityEvent, both serializable for inspector setup.
 */
using System;
using UnityEngine.Events;

[Serializable]
public class CustomActionCallback
{
    public NPCAction Action;
    public UnityEvent Callback;
}
