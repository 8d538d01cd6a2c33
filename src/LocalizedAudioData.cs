/*
 * Balance asset mapping each language to its clip for LocalizedAudio.
 */
using System.Collections.Generic;
using UnityEngine;


public class LocalizedAudioData : BalanceObject {
	public Dictionary<SystemLanguage, AudioClip> Clips;
}
