/*
 * Saves whether this GameObject is active on its own and restores that with SetActive. Awake
 * registers it with SaveLoadManager, and the handler ID comes from its UniqueId.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(UniqueId))]
public class SaveLoadGameObject : MonoBehaviour, SaveLoadHandler
{
    void SaveLoadHandler.OnLoad(Queue<object> data)
    {
        gameObject.SetActive((bool)data.Dequeue());
    }

    void SaveLoadHandler.OnSave(Queue<object> data)
    {
        data.Enqueue(gameObject.activeSelf);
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
