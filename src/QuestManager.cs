/*
 * Owns every Quest under this object and keeps observable lists of active and finished quests,
 * newest first. It also broadcasts condition events to all quests. Start subscribes to each
 * quest's unlock and completion events, which move quests between the lists. As a SaveLoadHandler
 * it writes ActiveQuest, the active flag of each descendant object, then each quest and
 * AutoInvoke, and loads them back in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BehaviourMachine;
using UnityEngine;

public class QuestManager : BehaviourSingleton<QuestManager>, SaveLoadHandler
{
	public static string ActiveQuest;

	public string Version;

	private Quest[] m_Quests;

	private ObservableList<Quest> m_ActiveQuests = new ObservableList<Quest>();

	private ObservableList<Quest> m_InactiveQuests = new ObservableList<Quest>();

	private AutoInvoke[] m_AutoInvokes;

	public IObservableCollection activeQuests
	{
		get
		{
			return m_ActiveQuests;
		}
	}

	public IObservableCollection inactiveQuests
	{
		get
		{
			return m_InactiveQuests;
		}
	}

	private void Awake()
	{
		// If the save version differs from Version, the whole quest tree is deactivated, and
		// OnSave and OnLoad then skip their data.
		gameObject.SetActive(SaveLoadData.VERSION == Version);
		SaveLoadManager.Handle(this);
	}

	private void Start()
	{
		// Passing true includes inactive children, so quests that are not yet enabled are tracked
		// too.
		m_Quests = GetComponentsInChildren<Quest>(true);
		foreach (Quest quest in m_Quests)
		{
			// Only quests with Completions get their unlock and completion events wired.
			if (quest.Completions != null)
			{
				quest.ActivateEvent += OnQuestUnlocked;
				quest.CompleteEvent += OnQuestComplete;
			}
		}
		m_AutoInvokes = GetComponentsInChildren<AutoInvoke>();
		UnityEngine.Debug.Log("Game has " + m_Quests.Length + " quests!");
	}

	public event Action<Quest> QuestUnlockedEvent;

	public void InvokeCondition<T>(params object[] parameters) where T : Condition
	{
		for (int i = 0; i < m_Quests.Length; i++)
		{
			m_Quests[i].InvokeCondition(typeof(T), parameters);
		}
	}

	public Quest[] GetQuestsGroup(string groupId)
	{
		// Union drops duplicates, so a quest found in both lists appears once.
		return (from q in m_ActiveQuests.Where((Quest q) => q.GroupId.Equals(groupId)).Union(from q in m_InactiveQuests
				where q.GroupId.Equals(groupId)
				select q)
			select q).ToArray();
	}

	private void OnQuestUnlocked(Quest quest)
	{
		if (m_InactiveQuests.Contains(quest))
		{
			m_InactiveQuests.Remove(quest);
		}
		// Inserting at index 0 keeps the newest unlocked quest first. After that, every quest is
		// notified through StartedQuestCondition.
		m_ActiveQuests.Insert(0, quest);
		if (this.QuestUnlockedEvent != null)
		{
			this.QuestUnlockedEvent(quest);
		}
		InvokeCondition<StartedQuestCondition>();
	}

	private void OnQuestComplete(Quest quest)
	{
		m_ActiveQuests.Remove(quest);
		m_InactiveQuests.Insert(0, quest);
	}

	void SaveLoadHandler.OnSave(Queue<object> data)
	{
		if (!gameObject.activeSelf)
		{
			return;
		}
		// The write order here must match OnLoad exactly, because the queue is read by position
		// alone.
		data.Enqueue(ActiveQuest);
		SaveChildObjects(transform, data);
		foreach (Quest quest in m_Quests)
		{
			quest.OnSave(data);
		}
		foreach (AutoInvoke autoInvoke in m_AutoInvokes)
		{
			autoInvoke.OnSave(data);
		}
	}

	void SaveLoadHandler.OnLoad(Queue<object> data)
	{
		if (!gameObject.activeSelf)
		{
			return;
		}
		ActiveQuest = (string)data.Dequeue();
		LoadChildObjects(transform, data);
		foreach (Quest quest in m_Quests)
		{
			quest.OnLoad(data);
		}
		foreach (AutoInvoke autoInvoke in m_AutoInvokes)
		{
			autoInvoke.OnLoad(data);
		}
		// After loading, both lists are rebuilt from quest state and sorted by activateTime,
		// newest first, to match the order that Insert(0) keeps during play.
		Quest[] active = (from q in m_Quests
			where q.active
			select q).ToArray();
		Array.Sort(active, (Quest q1, Quest q2) => q2.activateTime.CompareTo(q1.activateTime));
		m_ActiveQuests.AddRange(active);
		// Finished means complete and no longer enabled.
		Quest[] finished = (from q in m_Quests
			where q.complete && !q.enabled
			select q).ToArray();
		Array.Sort(finished, (Quest q1, Quest q2) => q2.activateTime.CompareTo(q1.activateTime));
		m_InactiveQuests.AddRange(finished);
	}

	private void SaveChildObjects(Transform obj, Queue<object> data)
	{
		// Walks depth-first. For a root with children A (which has child A1) and B, the flags are
		// queued as A, A1, B.
		for (int i = 0; i < obj.childCount; i++)
		{
			Transform child = obj.GetChild(i);
			data.Enqueue(child.gameObject.activeSelf);
			SaveChildObjects(child, data);
		}
	}

	private void LoadChildObjects(Transform obj, Queue<object> data)
	{
		for (int i = 0; i < obj.childCount; i++)
		{
			Transform child = obj.GetChild(i);
			// Flags are matched by position only, so loading needs the same hierarchy that was
			// saved.
			child.gameObject.SetActive((bool)data.Dequeue());
			LoadChildObjects(child, data);
		}
	}

	string SaveLoadHandler.HandlerID()
	{
		return SaveLoadManager.GetUID(gameObject) + GetType();
	}

	private void OnValidate()
	{
		// Logs an error for each state machine, active or not, that has no AutoFinish component.
		foreach (StateMachine stateMachine in GetComponentsInChildren<StateMachine>(true))
		{
			if (stateMachine.GetComponent<AutoFinish>() == null)
			{
				UnityEngine.Debug.LogError("Quest machine " + stateMachine.stateName + " has no AutoFinish block");
			}
		}
	}
}
