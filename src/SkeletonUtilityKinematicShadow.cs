/*
 * Clones this whole object as a physics shadow, strips joints, rigidbodies and colliders from the
 * original, and links each shadow bone that has a Rigidbody to the original bone with the same
 * boneName. FixedUpdate then moves the shadow root's Rigidbody to follow this object and copies
 * each linked shadow bone's local pose back onto the original bone. Both methods share shadowRoot
 * and shadowTable, which Start must fill before the first FixedUpdate.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkeletonUtilityKinematicShadow : MonoBehaviour {
	
	public Transform parent = null;
	
	Dictionary<Transform, Transform> shadowTable = null;
	
	GameObject shadowRoot = null;
	
	public bool hideShadow = true;
	
	void Start () {
		//generate a copy of the entire gameobject
		shadowRoot = Instantiate(gameObject) as GameObject;
		
		//hide it in the hierarchy
		if (hideShadow)
			shadowRoot.hideFlags = HideFlags.HideInHierarchy;
		
		//make it child of specified object or parent to world
		if (parent == null)	{
			// With no parent set, the copy goes under this object's topmost ancestor, or under
			// this object itself if it has no parent.
			shadowRoot.transform.parent = transform.root;
		} else {
			shadowRoot.transform.parent = parent;
		}
		
		shadowTable = new Dictionary<Transform, Transform>();
		
		//remove ourself from the shadow copy
		Destroy(shadowRoot.GetComponent<SkeletonUtilityKinematicShadow>());
		
		//align the copy
		shadowRoot.transform.position = transform.position;
		shadowRoot.transform.rotation = transform.rotation;
		
		//measure the scale of this object
		Vector3 p = transform.TransformPoint(Vector3.right);
		// d is the world length of one local x unit, so an object scaled by 2 gives d = 2.
		float d = Vector3.Distance(transform.position, p);
		
		//correct scale in the copy.
		shadowRoot.transform.localScale = Vector3.one;
		// The copy's scale is reset to 1, so its joint anchors are multiplied by d: with d = 2, an
		// anchor of (0.5,0,0) becomes (1,0,0).
		Joint[] joints = shadowRoot.GetComponentsInChildren<Joint>();
		foreach(Joint j in joints)
			j.connectedAnchor *= d;
		
		//destroy unneeded
		foreach (Joint j in GetComponentsInChildren<Joint>())
			Destroy(j);
		
		// The original keeps no physics of its own, so only the shadow is simulated.
		foreach (Rigidbody r in GetComponentsInChildren<Rigidbody>())
			Destroy(r);
		
		foreach (Collider c in GetComponentsInChildren<Collider>())
			Destroy(c);
		
		SkeletonUtilityBone[] shadowBones = shadowRoot.GetComponentsInChildren<SkeletonUtilityBone>();
		
		SkeletonUtilityBone[] bones = GetComponentsInChildren<SkeletonUtilityBone>();
		
		//fill in table linking bones
		foreach (SkeletonUtilityBone b in bones) {
			
			// The root bone is skipped because FixedUpdate moves the shadow root directly.
			if (b.gameObject == this.gameObject)
				continue;
		
			foreach (SkeletonUtilityBone sb in shadowBones) {
				// Only shadow bones with a Rigidbody are linked, and the first name match wins.
				if (sb.GetComponent<Rigidbody>() == null) continue;
				if (sb.boneName == b.boneName) {
					shadowTable.Add(sb.transform, b.transform);
					break;
				}
			}
			
		}
		
		//tidy up the copy
		foreach (SkeletonUtilityBone sb in shadowBones)
			Destroy(sb);
		
		
	}
	
	void FixedUpdate () {
		shadowRoot.GetComponent<Rigidbody>().MovePosition(transform.position);
		shadowRoot.GetComponent<Rigidbody>().MoveRotation(transform.rotation);
		
		//for every pair of bones in the table link their local positions and rotations.
		foreach(KeyValuePair<Transform, Transform> pair in shadowTable) {
			// Data flows from the shadow (Key) to the visible original (Value).
			pair.Value.localPosition = pair.Key.localPosition;
			pair.Value.localRotation = pair.Key.localRotation;
		}
	}
}
