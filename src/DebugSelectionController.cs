/*
 * Each frame, reads the EventSystem's selected object. If that object is a visible Npc, the panel
 * shows the NPC's name, type, job, rounded stats, current action and target. Otherwise the panel
 * is hidden. Showing and hiding only set the alpha of the child CanvasRenderers, which were
 * collected once in Start, so the objects stay active.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DebugSelectionController : MonoBehaviour
{
	public Text Name;
	public Text Type;
	public Text Job;

	public Text MoodValue;
	public Text PatriotValue;
	public Text LoyaltyValue;

	public Text Event;
	public Text Target;

	private CanvasRenderer[] m_Renderers;

	void Start()
	{
		m_Renderers = GetComponentsInChildren<CanvasRenderer>();

		// Hidden until something is selected.
		Unselect(true);
	}

	void Update()
	{
		var selected = EventSystem.current.currentSelectedGameObject;

		if (selected)
		{
			var npc = selected.GetComponent<Npc>();

			if (npc && npc.IsVisible())
			{
				// Despite its name, Unselect(false) makes the panel fully visible.
				Unselect(false);

				Name.text = npc.GetName();
				Type.text = npc.NpcType.Id.ToString();
				Job.text = npc.Job.Name;

				MoodValue.text = Mathf.RoundToInt(npc.Stats.Mood).ToString();
				PatriotValue.text = Mathf.RoundToInt(npc.Stats.Patriotism).ToString();
				LoyaltyValue.text = Mathf.RoundToInt(npc.Stats.Loyalty).ToString();

				// "#n#" stays when the NPC has no current action or target.
				Event.text = "#n#";
				Target.text = "#n#";

				if(npc.CurrentAction)
				{
					Event.text = npc.CurrentAction.name;
				}

				if(npc.Target)
				{
					Target.text = npc.Target.name;
				}
			}
			else
			{
				Unselect();
			}
		}
		else
		{
			Unselect();
		}
	}

	private void Unselect(bool _hide = true)
	{
		foreach(var rd in m_Renderers)
		{
			// Alpha 0 hides every collected element and alpha 1 shows it.
			rd.SetAlpha(_hide ? 0.0f : 1.0f);
		}
	}
}
