/*
 * Scales the pitch of every AudioSource under the object by Time.timeScale so that sound keeps
 * pace with game speed, and pauses them all at a scale of zero. The starting pitches are captured
 * once in Start, and each change is recomputed from them, so repeated scaling never compounds.
 */
using UnityEngine;

[RequireComponent (typeof(AudioSource))]
public class AudioTimeScaler : MonoBehaviour
{
    AudioSource[] m_Sources;
    Animator m_Animator;
    SkeletonAnimation m_SkeletonAnimation;

    float[] m_Pitch;
    float m_Scale = 1f;

    void Start()
    {
        m_Sources = GetComponentsInChildren<AudioSource>(true);
        m_Animator = GetComponentInChildren<Animator>();
        m_SkeletonAnimation = GetComponentInChildren<SkeletonAnimation>();

        m_Pitch = new float[m_Sources.Length];

        m_Sources.ModifyIndexed((AudioSource s, int i) =>
        {
            m_Pitch[i] = s.pitch;
        });
    }

    void Update()
    {
        var scale = Time.timeScale;
        if (m_SkeletonAnimation != null)
        {
            // When the animation runs on unscaled time, the audio stays at full speed too. A Spine
            // skeleton takes precedence over an Animator.
            if (m_SkeletonAnimation.UnscaledTime)
                scale = 1f;
        }
        else if (m_Animator != null)
        {
            if (m_Animator.updateMode == AnimatorUpdateMode.UnscaledTime)
                scale = 1f;
        }

        // The scale is capped at 1, so a timeScale of 2 leaves pitch unchanged, while 0.5 turns a
        // starting pitch of 1.2 into 0.6.
        scale = Mathf.Clamp(scale, 0f, 1f);

        // Sources are touched only when the scale has changed since the last frame.
        if (m_Scale == scale)
            return;

        m_Sources.ModifyIndexed((AudioSource s, int i) =>
        {
            s.pitch = m_Pitch[i] * scale;
            if (scale > 0f)
                s.UnPause();
            else
                s.Pause();
        });

        m_Scale = scale;
    }
}
