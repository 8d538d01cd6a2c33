/*
 * Plays a clip whenever the Spine skeleton fires an animation event whose name is a key in Sounds.
 * It reuses one AudioSource, so each new event cuts off the sound before it.
 */
using UnityEngine;
using System.Collections.Generic;
using FullInspector;
using Spine;

[RequireComponent(typeof(SkeletonAnimation))]
[RequireComponent(typeof(AudioSource))]
public class SpineAudioProxy : BaseBehavior
{
    AudioSource m_Audio;

    public Dictionary<string, AudioClip> Sounds = new Dictionary<string, AudioClip>();

    void Start()
    {
        GetComponent<SkeletonAnimation>().state.Event += OnEvent;

        m_Audio = GetComponent<AudioSource>();
    }

    void Update()
    {

    }

    void OnEvent(Spine.AnimationState state, int idx, Spine.Event e)
    {
        if (Sounds.ContainsKey(e.Data.Name))
        {
            m_Audio.clip = Sounds[e.Data.Name];
            m_Audio.Play();
        }
    }
}
