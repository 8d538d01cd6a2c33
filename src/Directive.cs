/*
 * Represents one directive as a state in a BehaviourMachine graph. While its state runs,
 * LateUpdate publishes it: it stamps the current day and a sequence number, shifts the mood and
 * patriotism of settler NPCs by temperament, raises events, and then sends FINISHED to leave the
 * state. Directives listens to its three events to keep the published list and to cancel other
 * directives. OnSave and OnLoad write and read five values in one fixed order, and the IsForbidden
 * lookups test items and actions against its lists.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using fi.fiStateMachine;
using BehaviourMachine;

public class Directive : fiStateBehaviour {

	public class ForbiddenObject {
		public InventoryItemBase Object;
	}

	public class ForbiddenAction {
		public NPCAction Action;
	}

	/// <summary>
	/// Holds one amount per temperament, and LateUpdate picks the field that matches an NPC's type.
	/// For example, MoodEffect.Holeric = -2 passes -2 to ChangeMood for each holeric settler.
	/// </summary>
	public class NpcEffect {
		public int Sanguine;
		public int Phlegmatic;
		public int Holeric;
		public int Melancholic;
	}

	public NpcEffect MoodEffect;
	public NpcEffect PatriotismEffect;

	[HideInInspector] public int start_day { get; private set; }
	[HideInInspector] public bool active { get; private set; }
	[HideInInspector] public bool canceled { get; private set; }
	/// <summary>
	/// Publication order comes from Directives.GenerateNextNumber, and higher numbers sort first in
	/// Directives.activeDirectives.
	/// </summary>
	[HideInInspector] public int number { get; private set; }

	public string Text = string.Empty;

	public int MoneyPenalty;
	public float TrustPenalty;

	public ForbiddenObject[] ForbiddenObjects;
	public ForbiddenAction[] ForbiddenActions;

	/// <summary>
	/// Holds the state names of other directives, and Directives cancels each one whose stateName
	/// matches when this directive is published.
	/// </summary>
	public string[] CancelDirectives;

	public event System.Action<Directive> ActivatedEvent;
	public event System.Action<Directive> CanceledEvent;
	public event System.Action<string[]> CancelDirectivesEvent;

	/// <summary>
	/// Clearing active drops the directive from Directives.activeDirectives, and with it from the
	/// forbidden-item and forbidden-action checks there.
	/// </summary>
	public void Cancel() {
		active = false;
		canceled = true;

		if (CanceledEvent != null)
			CanceledEvent(this);
	}

	void OnEnable() {

	}

	public DateTime Date {
		get {
			return TimeManager.instance.GetDate(start_day);
		}
	}

	public bool IsForbidden(InventoryItemBase item) {
		// A null array counts as no forbidden objects, so the result is false.
		foreach (var forbidden in ForbiddenObjects ?? new ForbiddenObject[0]) {
			if (forbidden.Object.Compare(item))
				return true;
		}
		
		return false;
	}

	public bool IsForbidden(NPCAction action) {
		foreach (var forbidden in ForbiddenActions ?? new ForbiddenAction[0]) {
			if (forbidden.Action.Equals(action))
				return true;
		}
		
		return false;
	}

	/// <summary>
	/// Besides marking the state yellow, this guarantees a FINISHED transition, which the SendEvent
	/// at the end of LateUpdate relies on to leave the state.
	/// </summary>
	public override void OnValidate() {
		base.OnValidate();

		color = BehaviourMachine.StateColor.Yellow;

		// Add transition if none is defined
		if (transitions.Length == 0) {
			AddTransition (GlobalBlackboard.FINISHED);
		}
	}
	
	public void LateUpdate() {
		// The day and number are set before ActivatedEvent fires, so listeners that insert or
		// display this directive already see them.
		start_day = TimeManager.instance.day;
		number = Directives.instance.GenerateNextNumber();

		Npc[] npcs = FindObjectsOfType<Npc>();
		if(npcs != null) {
			foreach(Npc npc in npcs) {
				if(!npc.Settler) continue;

				float mood_effect = 0;
				float patriotism_effect = 0;

				// An NPC type outside these four cases leaves both effects at 0, so ChangeMood and
				// ChangePatriotism receive 0.
				switch(npc.NpcType.Id) {
				case NPCType.NPCTypes.Holeric:
					mood_effect = MoodEffect.Holeric;
					patriotism_effect = PatriotismEffect.Holeric;
					break;
				case NPCType.NPCTypes.Melancholic:
					mood_effect = MoodEffect.Melancholic;
					patriotism_effect = PatriotismEffect.Melancholic;
					break;
				case NPCType.NPCTypes.Phlegmatic:
					mood_effect = MoodEffect.Phlegmatic;
					patriotism_effect = PatriotismEffect.Phlegmatic;
					break;
				case NPCType.NPCTypes.Sanguine:
					mood_effect = MoodEffect.Sanguine;
					patriotism_effect = PatriotismEffect.Sanguine;
					break;
				}

				npc.ChangeMood(mood_effect);
				npc.ChangePatriotism(patriotism_effect);
			}
		}

		if (ActivatedEvent != null)
			ActivatedEvent(this);

		// Fires only when there is a non-empty list of names to cancel.
		if (CancelDirectivesEvent != null && CancelDirectives != null && CancelDirectives.Length > 0)
			CancelDirectivesEvent(CancelDirectives);

		active = true;

		SendEvent(BehaviourMachine.GlobalBlackboard.FINISHED); // Go to the end of this statemachine
	}
	
	/// <summary>
	/// Writes enabled, start_day, active, canceled and number, and OnLoad reads them back with
	/// casts in exactly this order, so both methods must change together.
	/// </summary>
	public void OnSave(Queue<object> data) {
		data.Enqueue(enabled);
		data.Enqueue(start_day);
		data.Enqueue(active);
		data.Enqueue(canceled);
		data.Enqueue(number);
	}
	
	public void OnLoad(Queue<object> data) {
		enabled = (bool)data.Dequeue();
		start_day = (int)data.Dequeue();
		active = (bool)data.Dequeue();
		canceled = (bool)data.Dequeue();
		number = (int)data.Dequeue();
		
		// Replays the events for the restored state so subscribers can react. Directives then
		// clears and rebuilds its published list itself.
		if(active && ActivatedEvent != null)
			ActivatedEvent(this);
		
		if(canceled && CanceledEvent != null)
			CanceledEvent(this);
	}
	
}
