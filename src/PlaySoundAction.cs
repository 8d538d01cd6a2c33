/*
 * Quest step that enables Audio, since a disabled AudioSource won't play, then plays it.
 */
using UnityEngine;

public class PlaySoundAction : QuestAction
{
	public AudioSource Audio;

	public override void Run()
	{
		Audio.enabled = true;
		Audio.Play();
	}
}
