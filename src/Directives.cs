/*
 * Collects every Directive under this object, including inactive ones, and wires up their events.
 * It hands out increasing numbers through GenerateNextNumber and keeps an observable list with the
 * newest directive first. It also answers whether an item or action is forbidden by any active
 * directive. Its save data is the number counter followed by each directive's own values, in child
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Directives : BehaviourSingleton<Directives>, SaveLoadHandler {

	/// <summary>
	/// This is the first number handed out. With StartNumber 1, the first published directive gets
	/// 1 and the next gets 2.
	/// </summary>
	public int StartNumber = 1;

	private int m_LastNumber;
	private Directive[] m_Directives;

	public event System.Action<Directive> DirectivePublishedEvent;
	public event System.Action<Directive> DirectiveCanceledEvent;

	private ObservableList<Directive> m_PublishedDirectives;

	void Awake() {
		SaveLoadManager.Handle(this);
	}

	void Start() {
		m_LastNumber = StartNumber;
		m_Directives = GetComponentsInChildren<Directive>(true);

		foreach(var directive in m_Directives) {
			// Inserting at index 0 keeps the newest directive first, the same order
			// activeDirectives gives.
			directive.ActivatedEvent += dir => {
				m_PublishedDirectives.Insert(0, dir);

				if(DirectivePublishedEvent != null)
					DirectivePublishedEvent(dir);
			};

			directive.CanceledEvent += (dir) => {
				if (DirectiveCanceledEvent != null)
					DirectiveCanceledEvent(dir);
			};

			directive.CancelDirectivesEvent += (ids) => {
				foreach(var id in ids) {
					// Ids are matched against stateName. An unknown id is logged and skipped, so
					// the remaining ids are still canceled.
					var dir = m_Directives.FirstOrDefault(d => d.stateName == id);
					if (dir == null) {
						Debug.LogError("Wrong id for canceled directive " + id);
						continue;
					}

					dir.Cancel();
				}
			};
		}

		// Seeds the list with the directives that are already active.
		m_PublishedDirectives = new ObservableList<Directive>();
		m_PublishedDirectives.AddRange(activeDirectives);
	}

	public Directive[] directives {
		get {
			return m_Directives;
		}
	}

	public Directive[] activeDirectives {
		get {
			var active = m_Directives.Where(d => d.active).ToArray();

			// Sorts in descending number order, so numbers 1, 3, 2 come out as 3, 2, 1.
			Array.Sort(active, (d1, d2) => d2.number - d1.number);

			return active;
		}
	}

	public bool IsItemForbidden(InventoryItemBase item) {
		// Matches by object name, so a different instance with the same name also counts as
		// forbidden.
		return activeDirectives.Where(d => d.ForbiddenObjects != null).SelectMany(d => d.ForbiddenObjects).Any(o => o.Object.name.Equals(item.name));
	}

	public bool IsActionForbidden(NPCAction action) {
		return activeDirectives.Where(d => d.ForbiddenActions != null).SelectMany(d => d.ForbiddenActions).Any(a => a.Action.name.Equals(action.name));
	}

	public IObservableCollection<Directive> publishedDirectives {
		get {
			return m_PublishedDirectives;
		}
	}

	/// <summary>
	/// Returns the current value and then increments it, so after 1 is returned the counter holds
	/// 2.
	/// </summary>
	public int GenerateNextNumber() {
		return m_LastNumber++;
	}

	public InventoryItemBase[] GetForbiddenItems() {
		// Distinct collapses an item listed by several active directives into one entry.
		return activeDirectives.Where(d => d.ForbiddenObjects != null).SelectMany(d => d.ForbiddenObjects).Select(o => o.Object).Distinct().ToArray();
	}

	void SaveLoadHandler.OnSave(Queue<object> data) {
		// Writes nothing when the object is inactive, and OnLoad makes the same check before it
		// reads.
		if(!gameObject.activeSelf) return;

		data.Enqueue(m_LastNumber);

		foreach(Directive dir in m_Directives)
			dir.OnSave(data);
	}
	
	void SaveLoadHandler.OnLoad(Queue<object> data) {
		if(!gameObject.activeSelf) return;

		m_LastNumber = (int)data.Dequeue();

		foreach(Directive dir in m_Directives)
			dir.OnLoad(data);

		// Events replayed by Directive.OnLoad insert into this list, so it is cleared and refilled
		// in sorted order.
		m_PublishedDirectives.Clear();
		m_PublishedDirectives.AddRange(activeDirectives);
	}

	string SaveLoadHandler.HandlerID() {
		return SaveLoadManager.GetUID(gameObject) + GetType();
	}

}
