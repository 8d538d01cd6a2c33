/*
 * Describes one playable sound: its clip, volume, pitch, delay, looping, start offset and key,
 * plus the character tags it suits. GenderActionAudio groups several of these so that one variant
 * can be picked by tag.
 */
using UnityEngine;
using System.Collections.Generic;
using FullInspector;

public abstract class ActionAudioBase {
}

public class ActionAudio : ActionAudioBase {
    public enum AudioTags {
        Any,
        Man,
        Woman,
        Daughter,
        Son,
        OldMan,
        OldWoman,
        Wife,
        Chief,
        Cat,
        Girl,
        Boy
    }

    public AudioClip Clip;

    [InspectorRange(0f, 1f)]
    public float Volume = 1f;

    [InspectorRange(-3f, 3f)]
    public float Pitch = 1f;

    public float Delay;

    public bool Loop;

    public float Shift;

    public string Key;

    public List<AudioTags> Tags;
}

public class GenderActionAudio : ActionAudioBase {
    public ActionAudio[] List;
}
