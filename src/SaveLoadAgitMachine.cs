/*
 * Saves and restores the enabled flags of two components and two colliders as four booleans, with
 * the handler ID taken from this object's UniqueId. OnLoad dequeues in the same order OnSave
 * enqueues, so the two lists must change together.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UniqueId))]
public class SaveLoadAgitMachine : MonoBehaviour, SaveLoadHandler
{
    public SearchableProps Props;
    public BoxCollider PropsCollider;
    public Npc Npc;
    public BoxCollider NpcCollider;

    void SaveLoadHandler.OnLoad(Queue<object> data)
    {
        Props.enabled = (bool)data.Dequeue();
        PropsCollider.enabled = (bool)data.Dequeue();
        Npc.enabled = (bool)data.Dequeue();
        NpcCollider.enabled = (bool)data.Dequeue();
    }

    void SaveLoadHandler.OnSave(Queue<object> data)
    {
        data.Enqueue(Props.enabled);
        data.Enqueue(PropsCollider.enabled);
        data.Enqueue(Npc.enabled);
        data.Enqueue(NpcCollider.enabled);
    }

    string SaveLoadHandler.HandlerID()
    {
        return SaveLoadManager.GetUID(gameObject);
    }
}
