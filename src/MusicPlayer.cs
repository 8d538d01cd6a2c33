/*
 * A singleton that loops background music through a track list and changes mood by blending audio
 * mixer snapshots over SmoothTime seconds. The police, warning and end tracks restart their own
 * sources before the blend. The alarm only plays, and the normal mood only blends back to the
 * track snapshot. Music pitch is slid between 1 and 0.6 by coroutines, and sound effects are
 * frozen through their mixer's pitch.
 */
using UnityEngine;
using UnityEngine.Audio;

public class MusicPlayer : BehaviourSingleton<MusicPlayer>
{
    public bool RandomTrack = true;

    public float SmoothTime = 3f;

    public AudioMixerSnapshot TrackSnapshot;

    public AudioMixerSnapshot PoliceSnapshot;

    public AudioMixerSnapshot WarningSnapshot;

    public AudioMixerSnapshot TheEndSnapshot;

    public AudioMixerGroup MusicMaster;

    public AudioMixerGroup SoundMaster;

    public AudioClip[] TrackList;

    public AudioSource PoliceTrack;

    public AudioSource WarningTrack;

    public AudioSource AlarmTrack;

    public AudioSource TheEndTrack;

    int m_Index = 0;

    AudioSource m_Source;

    void Start()
    {
        if (RandomTrack)
            m_Index = Random.Range(0, TrackList.Length);

        m_Source = GetComponent<AudioSource>();

        PlayNormalTrack();
    }

    void Update()
    {
        // A time of 0 is taken to mean the clip has finished or never started. That loads the next
        // track, wrapping to the first after the last.
        if (m_Source.time == 0f)
        {
            if (m_Index >= TrackList.Length)
                m_Index = 0;

            m_Source.clip = TrackList[m_Index++];
            m_Source.Play();
        }
    }

    public void Pause()
    {
        m_Source.Pause();
    }

    public void Resume()
    {
        m_Source.UnPause();
    }

    public void PlayPoliceTrack()
    {
        // Stopping first rewinds the source, so a repeated call restarts the track from the
        // beginning.
        PoliceTrack.Stop();
        PoliceTrack.Play();
        PoliceSnapshot.TransitionTo(SmoothTime);
    }

    public void PlayWarningTrack()
    {
        WarningTrack.Stop();
        WarningTrack.Play();
        WarningSnapshot.TransitionTo(SmoothTime);
    }

    public void PlayTheEndTrack()
    {
        TheEndTrack.Stop();
        TheEndTrack.Play();
        TheEndSnapshot.TransitionTo(SmoothTime);
    }

    public void PlayNormalTrack()
    {
        TrackSnapshot.TransitionTo(SmoothTime);
    }

    public void PlayAlarm()
    {
        AlarmTrack.Play();
    }

    public void MusicShift(float time)
    {
        StartCoroutine(Actions.Lerp(1f, 0.6f, time, (float t, bool f) => {
            MusicMaster.audioMixer.SetFloat("MasterPitch", t);
        }));
    }

    public void MusicUnshift(float time)
    {
        StartCoroutine(Actions.Lerp(0.6f, 1f, time, (float t, bool f) => {
            MusicMaster.audioMixer.SetFloat("MasterPitch", t);
        }));
    }

    public void PauseSounds()
    {
        // Sets the sound mixer's MasterPitch to 0, and UnpauseSounds sets it back to exactly 1, so
        // any other pitch set there is lost.
        SoundMaster.audioMixer.SetFloat("MasterPitch", 0f);
    }

    public void UnpauseSounds()
    {
        SoundMaster.audioMixer.SetFloat("MasterPitch", 1f);
    }
}
