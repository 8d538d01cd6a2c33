/*
 * An Animator state behaviour that plays a sound when its state is entered and stops it on exit.
 * Play only plays, Stop only stops, and None does both.
 */
using UnityEngine;

public class AnimatorAudioCallback : StateMachineBehaviour {
	public enum AudioState {
		None,
		Play,
		Stop
	}

	public AudioState Action = AudioState.None;

	public ActionAudioSettings Audio;

	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

		if (Action == AudioState.Stop) {
			return;
		}

		var source = animator.GetComponentInChildren<AudioSource>();

		if (Audio == null) {
			// Without settings, the source replays whatever clip it already holds.
			source.Play();
		} else {
			// A tagged group with no entry for Any stops the source, as the behaviour-level player does.
			var audio = Audio.GetActionAudio(ActionAudio.AudioTags.Any);
			if (audio != null) {
				source.PlayActionAudio(audio);
			} else {
				source.Stop();
			}
		}
	}

	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if (Action == AudioState.Play) {
			return;
		}

		animator.GetComponentInChildren<AudioSource>().Stop();
	}
}
