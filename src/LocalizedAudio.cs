/*
 * Plays an AudioSource clip picked from LocalizedAudioData for the current language, falling back
 * to the settings' default language when that language has no clip. Playback starts on Awake and
 * again whenever new data is passed to Play; with no data nothing plays.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class LocalizedAudio : MonoBehaviour {

	public LocalizedAudioData Data;

	private AudioSource m_AudioSource;

	private void Awake() {
		m_AudioSource = GetComponent<AudioSource>();

		Play();
	}

	public void Play(LocalizedAudioData data) {
		Data = data;
		Play();
	}

	public void Stop() {
		m_AudioSource.Stop();
	}

	private void Play() {
		if (!Data) return;

		if (Data.Clips.ContainsKey(Localization.instance.currentLanguage)) {
			m_AudioSource.clip = Data.Clips[Localization.instance.currentLanguage];
		}
		else {
			m_AudioSource.clip = Data.Clips[Localization.instance.m_Settings.m_DefaultLanguage];
		}
		m_AudioSource.Play();
	}
}
