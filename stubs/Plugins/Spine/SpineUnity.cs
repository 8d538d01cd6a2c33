// Stand-in for the old spine-unity components (global namespace): the data asset reads Spine's JSON export from
// skeletonJSON; the renderer builds the skeleton on Awake/Reset (nothing is drawn here); the animation plays the
// animation named by AnimationName and moves it on every Update, by scaled or unscaled time.
using System;
using Spine;
using UnityEngine;

public class SkeletonDataAsset : ScriptableObject
{
    public TextAsset skeletonJSON;
    [NonSerialized] SkeletonData m_Data;

    public SkeletonData GetSkeletonData(bool quiet)
    {
        if (m_Data != null) return m_Data;
        if (skeletonJSON == null)
        {
            if (!quiet) Debug.LogError("Skeleton JSON file not set for SkeletonData asset: " + name);
            return null;
        }
        return m_Data = SkeletonData.FromJson(skeletonJSON.text);
    }
}

public class SkeletonRenderer : MonoBehaviour
{
    public SkeletonDataAsset skeletonDataAsset;
    public bool renderMeshes = true;
    [NonSerialized] public Skeleton skeleton;

    public virtual void Reset()
    {
        var data = skeletonDataAsset ? skeletonDataAsset.GetSkeletonData(false) : null;
        skeleton = data == null ? null : new Skeleton(data);
    }

    protected virtual void Awake() => Reset();
}

public class SkeletonAnimation : SkeletonRenderer
{
    public float timeScale = 1f;
    public bool loop;
    public bool UnscaledTime;
    [SerializeField] string _animationName;
    [NonSerialized] public Spine.AnimationState state;

    public string AnimationName
    {
        get => state == null ? _animationName : state.GetCurrent(0)?.m_Animation.name;
        set
        {
            if (value == AnimationName) return;
            _animationName = value;
            if (state == null) return;
            if (string.IsNullOrEmpty(value)) state.ClearTrack();
            else state.SetAnimation(value, loop);
        }
    }

    public override void Reset()
    {
        base.Reset();
        // A new state for the new data; whoever listened to the old one's events goes on listening.
        state = skeleton == null ? null : new Spine.AnimationState(skeleton.Data, state);
        if (state != null && !string.IsNullOrEmpty(_animationName)) state.SetAnimation(_animationName, loop);
    }

    void Update() => Update(UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);

    public virtual void Update(float deltaTime)
    {
        if (skeleton == null) return;
        deltaTime *= timeScale;
        skeleton.Update(deltaTime);
        state.Update(deltaTime);
    }
}

public class SkeletonUtilityBone : MonoBehaviour
{
    public string boneName;
}
