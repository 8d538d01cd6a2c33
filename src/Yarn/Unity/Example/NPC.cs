/*
 * Attaches dialogue data to a scene object: on Start it finds the scene's dialogue runner and adds
 * the assigned Yarn script to it. characterName and talkToNode are stored but not used in this
 * class.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Yarn.Unity.Example
{
	public class NPC : MonoBehaviour
	{
		// the script to load when they're interacted with

		[Header("Optional")]
		public TextAsset scriptToLoad;

		// who this person is
		public string characterName = string.Empty;

		// the node to run from
		[FormerlySerializedAs("startNode")]
		public string talkToNode = string.Empty;

		// Use this for initialization
		void Start()
		{
			// An NPC without a TextAsset adds nothing to the runner.
			if (scriptToLoad != null)
			{
				// scan the scene for the dialogue system
				// we do a FindObjectOfType here rather than at design time because it's possible that the scripts will
				// be instantiated at runtime and we can't wire things up in the editor in that circumstance
				var dialogueSystem = FindObjectOfType<Yarn.Unity.DialogueRunner>();

				// load the script
				dialogueSystem.AddScript(scriptToLoad);
			}
		}

		// Update is called once per frame
		void Update()
		{
		}
	}
}
