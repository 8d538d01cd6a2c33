/*
 * Shows an NPC's quest icon and its pointer at their recorded scales while the NPC is both
 * available and visible, and collapses both to zero scale otherwise. Update polls the NPC each
 * frame and rescales only when the result changes.
 */
using UnityEngine;

public class QuestGiverIcon : MonoBehaviour {
	Npc npc;
	GameObject pointer;
	Vector3 iconScale;
	Vector3 pointerScale;
	bool shown;
     
	/// <summary>
	/// Ignored if either argument is null. The current scales are stored as the shown sizes, so
	/// Init must run while both objects are at full size.
	/// </summary>
	public void Init (Npc npc, GameObject pointer) {
		if (npc != null && pointer != null) {
			this.npc = npc;
			this.pointer = pointer;
			iconScale = gameObject.transform.localScale;
			pointerScale = pointer.transform.localScale;
			shown = NpcAvailable ();
			UpdateVisibility ();
		}
	}

	void Update () {
		if (npc != null) {
			bool newVisibility = NpcAvailable ();
			if (newVisibility != shown) {
				shown = newVisibility;
				UpdateVisibility ();
			}
		}
	}
		
	void UpdateVisibility () {
		// Asks IconsLayer for the NPC anchor's pointer again when the stored one has been
		// destroyed.
		if (!pointer) {
			pointer = IconsLayer.instance.GetPointer (npc.Anchor);
		}
		UpdateScale (gameObject, iconScale);
		UpdateScale (pointer, pointerScale);
	}

	void UpdateScale (GameObject obj, Vector3 scale) {
		if (obj) {
			obj.transform.localScale = shown ? scale : Vector3.zero;
		}
	}

	bool NpcAvailable () {
		return npc.IsAvailable () && npc.IsVisible ();
	}
}
