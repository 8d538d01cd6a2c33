/*
 * Readonly condition data for an NPC action: NPC type, two game times and mood, patriotism and
 * loyalty vectors.
 */
using UnityEngine;

public class NPCActionCondition {
	public readonly NPCType.NPCTypes Id;
	public readonly GameTime Left;
	public readonly GameTime Right;
	public readonly Vector2 Mood;
	public readonly Vector2 Patriotism;
	public readonly Vector2 Loyalty;
}
