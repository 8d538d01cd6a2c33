/*
 * Switches which skeleton data asset the child SkeletonAnimation uses, and saves the chosen index.
 * Awake registers with SaveLoadManager; on load the saved index is applied, onLoad fires and the
 * loaded flag is set. A callback assigned to onLoad after loading runs at once, so listeners set
 * before or after the load are both called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UniqueId))]
[RequireComponent(typeof(SkeletonAnimation))]
public class SkeletonDataSwitcher : MonoBehaviour, SaveLoadHandler
{
    public SkeletonDataAsset[] Assets;

    private bool m_Loaded;
    private int m_Index;
    private SkeletonAnimation m_Skeleton;

    private Action _onLoad = () => { };
    public Action onLoad
    {
        get
        {
            return _onLoad;
        }
        set
        {
            _onLoad = value;
            if (m_Loaded)
                _onLoad();
        }
    }

    // Use this for initialization

    private void Awake()
    {
        SaveLoadManager.Handle(this);
    }

    void Start()
    {
        m_Skeleton = GetComponentInChildren<SkeletonAnimation>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SwitchData(int _idx)
    {
        m_Index = _idx;
        // The index must lie within Assets, or the array access throws.
        m_Skeleton.skeletonDataAsset = Assets[m_Index];
        m_Skeleton.Reset();
    }

    void SaveLoadHandler.OnSave(Queue<object> data)
    {
        data.Enqueue(m_Index);
    }

    void SaveLoadHandler.OnLoad(Queue<object> data)
    {
        SwitchData((int)data.Dequeue());
        onLoad();
        m_Loaded = true;
    }

    string SaveLoadHandler.HandlerID()
    {
        return SaveLoadManager.GetUID(gameObject);
    }
}
