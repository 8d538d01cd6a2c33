/*
 * Extension methods that copy an ActionAudio's settings onto an AudioSource and play it, plus
 * helpers that find the AudioSource under a behaviour or game object to play or stop it. The
 * settings-based overloads pick a variant by tag and pass it down to the source-level method. A
 * missing settings object or an unmatched variant stops the source instead of playing anything.
 */
using UnityEngine;

public static class ActionAudioPlayer
{
	public static void PlayActionAudio(this AudioSource src, ActionAudio audio, float delay = 0f, float time = 0f)
	{
		src.clip = audio.Clip;
		src.loop = audio.Loop;
		src.volume = audio.Volume;
		src.pitch = audio.Pitch;

		float shift = audio.Shift + time;
		// The start offset is kept at least 0.1 s short of the clip's end. For example, Shift 1.5
		// plus time 2 on a 3 s clip gives 2.9. A null Clip throws here.
		shift = Mathf.Clamp(shift, 0f, audio.Clip.length - 0.1f);

		src.time = shift;
		// The caller's delay is added to the clip's own Delay.
		src.PlayDelayed(audio.Delay + delay);
	}

	public static void PlayActionAudio(this MonoBehaviour behaviour, ActionAudioSettings settings, float delay, float time = 0f)
	{
		PlayActionAudio(behaviour, settings, ActionAudio.AudioTags.Any, delay, time);
	}

	public static void PlayActionAudio(this MonoBehaviour behaviour, ActionAudioSettings settings, ActionAudio.AudioTags type = ActionAudio.AudioTags.Any, float delay = 0f, float time = 0f)
	{
		if (settings)
			PlayActionAudio(behaviour, settings.GetActionAudio(type), delay, time);
		else
			StopActionAudio(behaviour);
	}

	public static void PlayActionAudio(this MonoBehaviour behaviour, ActionAudio audio, float delay = 0f, float time = 0f)
	{
		// Only the first AudioSource found under the behaviour is used.
		AudioSource src = behaviour.GetComponentInChildren<AudioSource>();

		if (!src)
		{
			Debug.LogError("Object " + behaviour + " has no Audio Soure");
		}
		else if (audio != null)
		{
			src.PlayActionAudio(audio, delay, time);
		}
		else
		{
			src.Stop();
		}
	}

	public static void PlayActionAudio(this MonoBehaviour behaviour)
	{
		AudioSource src = behaviour.GetComponentInChildren<AudioSource>();

		if (!src)
		{
			Debug.LogError("Object " + behaviour + " has no Audio Soure");
		}
		else
		{
			src.Play();
		}
	}

	public static void StopActionAudio(this MonoBehaviour behaviour)
	{
		AudioSource src = behaviour.GetComponentInChildren<AudioSource>();

		if (!src)
		{
			Debug.LogError("Object " + behaviour + " has no Audio Soure");
		}
		else
		{
			src.Stop();
		}
	}

	public static void PlayAllAudio(this GameObject behaviour)
	{
		var sources = behaviour.GetComponentsInChildren<AudioSource>();

		if (sources.Length == 0)
		{
			// An object with no sources is only logged as information here, not as an error as in
			// the single-source helpers.
			Debug.Log("Object " + behaviour + " has no Audio Soure");
		}
		else
		{
			foreach (var source in sources)
			{
				source.Play();
			}
		}
	}

	public static void StopAllAudio(this GameObject behaviour)
	{
		var sources = behaviour.GetComponentsInChildren<AudioSource>();

		if (sources.Length == 0)
		{
			Debug.Log("Object " + behaviour + " has no Audio Soure");
		}
		else
		{
			foreach (var source in sources)
			{
				source.Stop();
			}
		}
	}
}
