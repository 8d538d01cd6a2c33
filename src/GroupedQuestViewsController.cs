/*
 * Keeps the quest entries of one list, active or inactive as set by ActiveQuests. Callers pass a
 * fresh view to CreateOrUpdateQuestView. The view is destroyed if the quest is hidden or joins an
 * existing entry of the same group; otherwise it is registered and filled by a coroutine. When
 * either QuestManager collection changes, each live entry is asked whether it should leave and is
 * destroyed if so.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GroupedQuestViewsController : MonoBehaviour
{
	List<GroupedQuestView> views = new List<GroupedQuestView>();
	public bool ActiveQuests;

	void Start()
	{
		BehaviourSingleton<QuestManager>.instance.activeQuests.ChangedEvent += OnQuestsModified;
		BehaviourSingleton<QuestManager>.instance.inactiveQuests.ChangedEvent += OnQuestsModified;
	}

	void OnDestroy()
	{
		if (BehaviourSingleton<QuestManager>.instance)
		{
			BehaviourSingleton<QuestManager>.instance.activeQuests.ChangedEvent -= OnQuestsModified;
			BehaviourSingleton<QuestManager>.instance.inactiveQuests.ChangedEvent -= OnQuestsModified;
		}
	}

	void OnQuestsModified(ObservableCollectionEvent operation, object[] objects)
	{
		// Objects that are not Quests become null entries.
		Quest[] quests = objects.Select((o) => { return o as Quest; }).ToArray();
		// The loop runs over a copy because entries are removed during it; destroyed entries fail
		// the Unity check and are dropped.
		views.ToList().ForEach((v) => {
			if (v)
			{
				if (v.OnQuestsModified(quests))
					DestroyView(v);
			}
			else
			{
				views.Remove(v);
			}
		});
	}

	public void DestroyView(GroupedQuestView view)
	{
		view.gameObject.SetActive(false);
		Destroy(view.gameObject);
		views.Remove(view);
	}

	void AddView(GroupedQuestView view, Quest quest)
	{
		// A coroutine cannot start on an inactive object, so the view is discarded unregistered.
		if (!gameObject.activeInHierarchy)
		{
			Destroy(view.gameObject);
			return;
		}
		StartCoroutine(AddViewCoroutine(view, quest));
	}

	IEnumerator AddViewCoroutine(GroupedQuestView view, Quest quest)
	{
		views.Add(view);
		yield return view.AddQuest(quest);
	}

	public void CreateOrUpdateQuestView(GroupedQuestView view, Quest quest, bool showQuest)
	{
		view.ActiveQuests = ActiveQuests;

		if (!showQuest)
		{
			DestroyView(view);
			return;
		}

		if (string.IsNullOrEmpty(quest.GroupId))
		{
			AddView(view, quest);
			return;
		}

		// An entry matches when it is in the same list and the group of its first quest equals
		// this quest's group.
		GroupedQuestView groupView = views.FirstOrDefault((v) => {
			return v.ActiveQuests == ActiveQuests && quest.GroupId.Equals(v.Quests.Select((q) => { return q.GroupId; }).FirstOrDefault());
		});

		if (groupView != null)
		{
			DestroyView(view);
			StartCoroutine(groupView.AddQuest(quest));
			return;
		}

		AddView(view, quest);
	}
}
