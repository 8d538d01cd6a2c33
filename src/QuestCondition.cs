/*
 * Base class for quest conditions. It adds optional activation and update hooks, plus a
 * description that listeners receive after it passes through LC.T and then DescriptionUpdater.
 */
using System;
using UnityEngine;

public abstract class QuestCondition : Condition
{
	public string Description;

	private event Action<string> m_UpdateDescription;

	public virtual void OnActivated()
	{
	}

	public virtual void Update()
	{
	}

	public void ListenChanges(Action<string> _callback)
	{
		// A new listener receives the current description right away.
		this.m_UpdateDescription += _callback;
		DescriptionChanged();
	}

	protected void DescriptionChanged()
	{
		if (Description != null && this.m_UpdateDescription != null)
		{
			this.m_UpdateDescription(DescriptionUpdater(LC.T(Description, false)));
		}
	}

	protected virtual string DescriptionUpdater(string _description)
	{
		return _description;
	}
}
