/*
 * On Start, passes the music, sound and environment mixers to SaveLoadController, then applies the
 * saved game settings, in that order.
 */
using UnityEngine;
using UnityEngine.Audio;


public class MixersSettingsUpdater : MonoBehaviour
{
    public AudioMixer SoundMixer;
    public AudioMixer EnvironmentMixer;
    public AudioMixer MusicMixer;
    
    void Start ()
    {
        SaveLoadController.instance.UpdateAudioMixers(MusicMixer, SoundMixer, EnvironmentMixer);
        SaveLoadController.instance.ApplyGameSettings();
    }
}
