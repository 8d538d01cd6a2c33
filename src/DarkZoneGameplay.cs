/*
 * Temporarily hides a dark zone while the player, a cop, a paramedic, or an NPC busy with an
 * important action stands in its trigger. Each physics step spent inside restarts a
 * five-second hidden period. Once that period runs out, the zone shows itself again and runs any
 * queued callbacks. Hide and Show only act on a real change of state, and they keep the
 * DarkZoneController registration, the tag and the layer in step.
 */
using UnityEngine;
using System;

public class DarkZoneGameplay : MonoBehaviour
{
	private float m_Delay;
	private bool m_Show = true;
	private bool m_DelayedShow;
	private DarkZoneController m_Controller;
	private System.Action m_Callback;

	void Start()
	{
		m_Controller = this.GetComponent<DarkZoneController>();
		this.gameObject.layer = 0;
	}

	void FixedUpdate()
	{
		// When no delayed show is pending, the zone is forced visible every physics step.
		if(m_DelayedShow)
		{
			if(m_Delay > 0.0f)
			{
				// Inside FixedUpdate, Time.deltaTime returns the fixed timestep.
				m_Delay -= Time.deltaTime;
			}
			else
			{
				Show();

				if(m_Callback != null)
				{
					m_Callback();
					m_Callback = null;
				}

				m_DelayedShow = false;
			}
		}
		else
		{
			Show();
		}
	}

	void OnTriggerStay(Collider _collider)
	{
		Npc npc = _collider.GetComponent<Npc>();
		if(_collider.CompareTag("Player") || _collider.CompareTag("Cop") || _collider.CompareTag("Paramedic") || (npc && npc.CurrentAction && npc.CurrentAction.IsImportant()))
		{
			// Called again on every physics step while someone stays inside, so the zone reappears
			// only five seconds after the last qualifying collider leaves or stops counting.
			DelayedShow(5.0f);
		}
	}

	public void DelayedShow(float _time, System.Action _callback = null)
	{
		m_Delay = _time;
		m_DelayedShow = true;
		
		if(_callback != null)
		{
			// Callbacks pile up across calls through +=, and all of them run once when the zone
			// reappears.
			m_Callback += _callback;
		}

		Hide();
	}

	public void Hide()
	{
		if(m_Show)
		{
			m_Show = false;
			m_Controller.Hide();
			this.tag = "SpyCameraRecord";
			// Layer 2 is Unity's built-in Ignore Raycast layer.
			this.gameObject.layer = 2;
		}
	}

	public void Show()
	{
		if(!m_Show)
		{
			m_Show = true;
			m_Controller.Show();
			this.tag = "Untagged";
			this.gameObject.layer = 0;
		}
	}

	public bool IsHidden()
	{
		return !m_Show;
	}
}
