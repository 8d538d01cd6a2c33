/*
 * Saves every parameter of the attached Animator as a count followed by name and value pairs, and
 * restores them by name. Awake registers the component with SaveLoadManager.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(UniqueId))]
public class SaveLoadAnimator : MonoBehaviour, SaveLoadHandler
{
    void SaveLoadHandler.OnSave(Queue<object> data)
    {
        var anim = GetComponent<Animator>();
        data.Enqueue(anim.parameterCount);
        foreach (var p in anim.parameters)
        {
            data.Enqueue(p.name);
            // Every parameter enqueues a value, with null for triggers and other types, so loading
            // can read pairs in lockstep.
            if (p.type == AnimatorControllerParameterType.Float)
                 data.Enqueue(anim.GetFloat(p.name));
            else if (p.type == AnimatorControllerParameterType.Int)
                 data.Enqueue(anim.GetInteger(p.name));
            else if (p.type == AnimatorControllerParameterType.Bool)
                 data.Enqueue(anim.GetBool(p.name));
            else
                 data.Enqueue(null);
        }
    }

    void SaveLoadHandler.OnLoad(Queue<object> data)
    {
        var anim = GetComponent<Animator>();
        // A stored count of 3 means three name and value pairs follow.
        int count = (int)data.Dequeue();
        while (count-- > 0)
        {
            var id = (string)data.Dequeue();
            // The value is dequeued before the name is looked up, so an unknown parameter still
            // consumes its pair and later entries stay aligned.
            var value = data.Dequeue();

            var parameter = anim.parameters.FirstOrDefault(p => p.name == id);
            if (parameter != null)
            {
                // Each cast unboxes the type OnSave stored for that parameter type. Null values
                // for triggers match no branch and are not applied.
                if (parameter.type == AnimatorControllerParameterType.Float)
                    anim.SetFloat(id, (float)value);
                else if (parameter.type == AnimatorControllerParameterType.Int)
                    anim.SetInteger(id, (int)value);
                else if (parameter.type == AnimatorControllerParameterType.Bool)
                    anim.SetBool(id, (bool)value);
            }
            else
                Debug.LogError("Parameter " + id + " not available");
        }
    }

    private void Awake()
    {
        SaveLoadManager.Handle(this);
    }

    private void Start()
    {}

    private void Update()
    {}

    string SaveLoadHandler.HandlerID()
    {
        return SaveLoadManager.GetUID(gameObject);
    }
}
