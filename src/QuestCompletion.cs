/*
 * One ending of a quest, made of conditions that must all complete. Init points each condition's
 * completion at OnCompleteCondition and stores the owner's callback. The owner drives the
 * conditions through Update, InvokeCondition and OnActivate. Save writes the id and then each
 * condition in array order, and load reads them back in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FullInspector;

[Serializable]
public class QuestCompletion
{
	[InspectorDisabled]
	public string id;

	public string AchievementId;

	public string[] OverriddenIds;

	public int ChangeMoney;

	public int ChangeStatePoints;

	public List<EndGame.EndGameValue> ChangeEndings;

	public QuestCondition[] CompleteConditions;

	public bool Show;

	private event Action<QuestCompletion> m_CompleteEvent;

	public void UpdateId(int index)
	{
		// For index 2 the id becomes FINISHED2.
		id = "FINISHED" + index;
	}

	public void Init(int index, Action<QuestCompletion> complete)
	{
		for (int i = 0; i < CompleteConditions.Length; i++)
		{
			CompleteConditions[i].Init(OnCompleteCondition);
		}
		this.m_CompleteEvent = complete;
	}

	public void Reset()
	{
		for (int i = 0; i < CompleteConditions.Length; i++)
		{
			CompleteConditions[i].Reset();
		}
	}

	public bool IsValid()
	{
		for (int i = 0; i < CompleteConditions.Length; i++)
		{
			if (CompleteConditions[i] == null)
			{
				return false;
			}
		}
		return true;
	}

	public void InvokeCondition(Type conditionType, params object[] parameters)
	{
		for (int i = 0; i < CompleteConditions.Length; i++)
		{
			CompleteConditions[i].OnCondition(conditionType, parameters);
		}
	}

	public void Update()
	{
		for (int i = 0; i < CompleteConditions.Length; i++)
		{
			// Completed conditions are skipped, so they stop updating.
			if (!CompleteConditions[i].complete)
			{
				CompleteConditions[i].Update();
			}
		}
	}

	public void OnActivate()
	{
		for (int i = 0; i < CompleteConditions.Length; i++)
		{
			QuestCondition questCondition = CompleteConditions[i];
			// A condition that has already completed replays its Callback instead of being
			// activated again.
			if (questCondition.complete)
			{
				if (questCondition.Callback != null)
				{
					questCondition.Callback.Invoke();
				}
			}
			else
			{
				questCondition.OnActivated();
			}
		}
	}

	public bool IsComplete()
	{
		// An empty condition list counts as complete.
		return CompleteConditions.All((QuestCondition c) => c.complete);
	}

	private void OnCompleteCondition(Condition condition)
	{
		// Every condition completion runs this check, and the callback fires only when no
		// condition is left incomplete.
		if (IsComplete())
		{
			this.m_CompleteEvent(this);
		}
	}

	public void OnSave(Queue<object> data)
	{
		data.Enqueue(id);
		for (int i = 0; i < CompleteConditions.Length; i++)
		{
			CompleteConditions[i].OnSave(data);
		}
	}

	public void OnLoad(Queue<object> data)
	{
		// The stored id has to be dequeued so that each condition then reads its own entries.
		string savedId = (string)data.Dequeue();
		for (int i = 0; i < CompleteConditions.Length; i++)
		{
			CompleteConditions[i].OnLoad(data);
		}
	}
}
