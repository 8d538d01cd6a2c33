/*
 * Saves the savableText of the LocalizedText on the same object as one queued string and restores
 * it into text on load, keyed by the object's UniqueId.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


[RequireComponent(typeof(LocalizedText))]
[RequireComponent(typeof(UniqueId))]
public class SaveLoadText : MonoBehaviour, SaveLoadHandler
{

    void SaveLoadHandler.OnLoad(Queue<object> data)
    {
        // Reads exactly the single string that OnSave queued.
        var text = (string)data.Dequeue();
        GetComponent<LocalizedText>().text = text;
    }

    void SaveLoadHandler.OnSave(Queue<object> data)
    {
        var text = GetComponent<LocalizedText>().savableText;
        data.Enqueue(text);
    }

    void Awake()
    {
        this.Handle();
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    string SaveLoadHandler.HandlerID()
    {
        return SaveLoadManager.GetUID(this.gameObject);
    }
}
