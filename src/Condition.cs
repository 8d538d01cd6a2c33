/*
 * Base for quest conditions. OnCondition receives an event's type and arguments, finds the
 * matching CheckCondition overload by reflection and runs it. A true result marks the condition
 * complete and notifies listeners. The complete flag blocks further checks until Reset.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public abstract class Condition
{
    public UnityEvent Callback;
	[HideInInspector]
	public bool complete = false;
	private Action<Condition> m_CompleteAction;
	public event Action<Condition> CompleteEvent;

	protected Condition()
	{
	}

	public virtual void Init(Action<Condition> complete)
	{
		m_CompleteAction = complete;
	}

	public void Reset()
	{
		complete = false;
		OnReset();
	}

	protected virtual void OnReset()
	{
	}

	/// <summary>
	/// Order: inspector callback, then the flag, then the Init action, then CompleteEvent, so the
	/// last two already see complete as true.
	/// </summary>
	protected void OnComplete()
	{
        if(Callback != null)
        Callback.Invoke();
        complete = true;
		if (m_CompleteAction != null)
		{
			m_CompleteAction(this);
		}
		if (CompleteEvent != null)
		{
			CompleteEvent(this);
		}
	}

	public void OnCondition(Type conditionType, params object[] parameters)
	{
		// The runtime type must equal conditionType exactly, so a subclass never answers an event
		// aimed at its base type.
		if (!complete && conditionType.Equals(GetType()))
		{
			System.Reflection.MethodInfo methodInfo = null;
			if (parameters != null && parameters.Length > 0)
			{
                Type[] types = new Type[parameters.Length];
				for (int i = 0; i < parameters.Length; i++)
				{
					// The overload is picked from the arguments' runtime types, e.g. (Npc, 5)
					// selects CheckCondition(Npc, int).
					types[i] = parameters[i].GetType();
				}
				methodInfo = conditionType.GetMethod("CheckCondition", types);
			}
			else
			{
				methodInfo = conditionType.GetMethod("CheckCondition");
			}
			if (methodInfo == null)
			{
				Debug.Log("Can't find method CheckCondition for type" + conditionType);
			}
			else if (methodInfo.ReturnType != typeof(bool))
			{
				Debug.Log("Method CheckCondition for type" + conditionType + "not return bool value");
			}
			else
			{
				object result = methodInfo.Invoke(this, parameters);
				if ((bool)result)
				{
					OnComplete();
				}
			}
		}
	}

	/// <summary>
	/// Subclasses call base first, so complete is always the first queued value and their own
	/// fields follow in the same order on load.
	/// </summary>
	public virtual void OnSave(Queue<object> data)
	{
		data.Enqueue(complete);
	}

	public virtual void OnLoad(Queue<object> data)
	{
		complete = (bool)data.Dequeue();
	}
}
