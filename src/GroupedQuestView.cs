/*
 * Base for a quest list entry holding one or more quests, which subclasses fill through AddQuest
 * and re-check in OnQuestsModified.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class GroupedQuestView : MonoBehaviour
{
	public List<Quest> Quests { get; protected set; }
	public bool	ActiveQuests;

	public abstract IEnumerator AddQuest(Quest quest);
	public abstract bool OnQuestsModified(Quest[] quests);

	void Awake()
	{
		Quests = new List<Quest>();
	}
}
