// Stand-in for Unity's audio: nothing is heard, but a source keeps its settings and plays through its clip's
// length in real time (scaled by pitch); mixers keep their exposed parameters and the active snapshot.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>Seconds; 0 means unknown, and such a clip plays until stopped.</summary>
        public float length;
    }

    public sealed class AudioSource : Behaviour
    {
        static readonly List<AudioSource> s_All = new List<AudioSource>();
        public AudioClip clip;
        public float volume = 1f, pitch = 1f;
        public bool loop, playOnAwake = true;
        bool m_Playing, m_Paused;
        float m_Time, m_Delay;

        AudioSource() { s_All.Add(this); }
        internal override void OnComponentDestroy() { base.OnComponentDestroy(); s_All.Remove(this); }

        public bool isPlaying => m_Playing && !m_Paused;
        /// <summary>The play position in seconds; back to 0 when stopped or when the clip has ended.</summary>
        public float time
        {
            get => m_Time;
            set => m_Time = Mathf.Max(0, clip != null && clip.length > 0 ? Mathf.Min(value, clip.length) : value);
        }

        public void Play() => PlayDelayed(0);
        public void PlayDelayed(float delay)
        {
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            if (m_Playing) m_Time = 0;
            m_Playing = true; m_Paused = false; m_Delay = delay;
        }
        public void Stop() { m_Playing = m_Paused = false; m_Time = 0; }
        public void Pause() => m_Paused = m_Playing;
        public void UnPause() => m_Paused = false;

        void OnEnable() { if (playOnAwake && clip != null) Play(); }
        void OnDisable() => Stop();

        internal static void StepAll()
        {
            s_All.RemoveAll(a => a.m_Destroyed);
            foreach (var a in s_All.ToList()) if (a.isPlaying) a.Step(Time.unscaledDeltaTime);
        }

        void Step(float dt)
        {
            if (m_Delay > 0) { m_Delay -= dt; return; }
            m_Time += dt * Mathf.Abs(pitch);
            float len = clip != null ? clip.length : 0;
            if (len <= 0 || m_Time < len) return;
            if (loop) m_Time %= len; else Stop();
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> m_Exposed = new Dictionary<string, float>();
        /// <summary>The snapshot last transitioned to (for the host; Unity shows it only in the editor).</summary>
        public AudioMixerSnapshot ActiveSnapshot { get; internal set; }

        public bool SetFloat(string name, float value) { m_Exposed[name] = value; return true; }
        public bool GetFloat(string name, out float value) => m_Exposed.TryGetValue(name, out value);
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer;
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer;
        public void TransitionTo(float timeToReach) { if (audioMixer != null) audioMixer.ActiveSnapshot = this; }
    }
}
