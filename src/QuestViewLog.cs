/*
 * Quest log entry that groups quests and lists their visible conditions as rows. AddQuest is a
 * coroutine that appends a quest and inserts rows one frame apart, hooking completion and timer
 * events. Expanding one entry collapses its siblings. Condition completion plays an effect, and
 * OnQuestsModified replays completions and, once every quest is complete or disabled, schedules
 * DestroySelf, which either removes the view or prunes the finished quests' rows.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class QuestViewLog : GroupedQuestView
{
	public Text m_Text;
	public ListView m_Conditions;
	public Color m_CompleteColor;
	public Color m_ImportantColor;
	public Color m_NotImportantColor;
	public Text m_TimeText;

	public Image m_CompletePrint;
	public Image m_ExpiredPrint;
	public Image m_Progress;

	public Button ArrowDownButton;
	public Button ArrowUpButton;
	public Animator ConditionCompletion;
	public Sprite CompletedConditionSprite;

	static float removeWaitTime = 3;
	/// <summary>
	/// Static, so the clip length read in Start is shared by every instance.
	/// </summary>
	static float questAnimationTime;
	bool m_HasArrowButton = false;
	bool m_HasTimedCondition = false;
	public bool Collapsed { get; private set; }
	/// <summary>
	/// The group id comes from the first quest; it is empty while no quest is added.
	/// </summary>
	public string QuestsGroupId => Quests.Count > 0 ? Quests[0].GroupId : string.Empty;

	public GameObject[] m_Circles = new GameObject[3];
	public float[] m_Thresholds = new float[] { 1, 0.6f, 0.2f, 0 };
	/// <summary>
	/// Only the most recently started completion effect is tracked, so it can be stopped.
	/// </summary>
	IEnumerator m_EffectCoroutine = null;

	public override IEnumerator AddQuest(Quest quest)
	{
		m_Text.text = LC.T(quest.Header, false);
		var questColor = quest.Important ? m_ImportantColor : m_NotImportantColor;
		m_Text.color = questColor;
		ArrowDownButton.GetComponent<Image>().color = questColor;
		ArrowUpButton.GetComponent<Image>().color = questColor;


		// The first quest clears rows left from an earlier use of this view.
		if (Quests.Count == 0)
			m_Conditions.Clear();
		Quests.Add(quest);

		// Rows are hidden while being built; expanding shows them again.
		m_Conditions.gameObject.SetActive(false);

		foreach (var c in quest.Completions)
		{
			yield return new WaitForEndOfFrame();
			if (c.Show)
			{
				m_HasArrowButton = true;
				foreach (var completeCondition in c.CompleteConditions)
				{
					m_Conditions.Insert<Transform, QuestCondition>(completeCondition, (transform, condition) =>
					{
						condition.ListenChanges((_description) =>
						{
							transform.transform.Find("text").GetComponent<Text>().text = _description;
						});
						condition.CompleteEvent += OnConditionCompleted;
					});
					yield return new WaitForEndOfFrame();
				}
			}
			c.CompleteConditions.OfType<TimedOutCondition>().Where(condition => condition.ShowTime).Modify(condition =>
			{
				m_HasTimedCondition = true;
				condition.Tick += (_remaining, _time) =>
				{
					// Remaining time is shown in whole hours rounded up, e.g. 5400 seconds becomes
					// 2.
					m_TimeText.text = string.Format(LC.T(32), Mathf.CeilToInt(_remaining / 3600f));
				};
			});
		}

		ArrowDownButton.gameObject.SetActive(m_HasArrowButton);
		ArrowDownButton.transform.parent.gameObject.SetActive(m_HasArrowButton);
		m_TimeText.gameObject.SetActive(m_HasTimedCondition);

		// The entry stays collapsed if it already was, has no rows to expand, or another entry in
		// the Log is expanded.
		Collapsed = Collapsed || !m_HasArrowButton || !GetComponentInParent<Log>().AllViewsCollapsedExcept(this);
		if (!Collapsed)
			ArrowDownButtonPress();

		ProcessCompletedConditions();
	}

	public void ArrowDownButtonPress()
	{
		if (m_HasArrowButton == false)
			return;

		Collapsed = false;

		// Accordion behaviour: every other QuestViewLog in the same ListView is collapsed.
		QuestViewLog[] childs = GetComponentInParent<ListView>().GetComponentsInChildren<QuestViewLog>();
		foreach (var child in childs)
		{
			if (child != this)
				child.ArrowUpButtonPress();
		}

		m_Conditions.gameObject.SetActive(true);
		ArrowDownButton.gameObject.SetActive(false);
		ArrowUpButton.gameObject.SetActive(true);
	}

	public void ArrowUpButtonPress()
	{
		if (m_HasArrowButton == false)
			return;

		Collapsed = true;

		m_Conditions.gameObject.SetActive(false);
		ArrowUpButton.gameObject.SetActive(false);
		ArrowDownButton.gameObject.SetActive(true);

		// Collapsing stops a running completion effect and marks the completed rows directly.
		ProcessCompletedConditions();
	}

	public void OnClick()
	{
		BehaviourSingleton<Book>.instance.OpenQuestsPage(Quests[0], Quests.Count > 1);
		BehaviourSingleton<Book>.instance.Show(true);
	}

	/// <summary>
	/// Colors completed rows and shows their check sprite; conditions with no row are skipped.
	/// </summary>
	void ProcessCompletedConditions()
	{
		if (m_EffectCoroutine != null)
			StopCoroutine(m_EffectCoroutine);

		Quests.SelectMany(q => q.Completions).SelectMany(c => c.CompleteConditions).Where(c => c.complete).Modify(c =>
		{
			var v = m_Conditions.GetItem(c);
			if (v != null)
			{
				v.GetComponentInChildren<Text>().color = m_CompleteColor;
				var uiCheck = v.Find("symbol/check_mark_03/sequence_log_check");
				if (uiCheck)
				{
					uiCheck.gameObject.SetActive(true);
					uiCheck.GetComponent<Image>().overrideSprite = CompletedConditionSprite;
				}
			}
		});
	}

	void OnConditionCompleted(Condition _c)
	{
		var v = m_Conditions.GetItem(_c);
		if (v != null)
		{
			m_EffectCoroutine = ShowEffect(v);
			StartCoroutine(m_EffectCoroutine);
		}
	}

	IEnumerator ShowEffect(Transform condition)
	{
		// The view-level animation plays only when the rows are hidden, and its clip length is
		// awaited before expanding.
		if (!m_HasArrowButton || Collapsed)
		{
			ConditionCompletion.SetTrigger("Show");
			yield return new WaitForSecondsRealtime(questAnimationTime);
		}

		ArrowDownButtonPress();
		condition.GetComponentInChildren<Text>().color = m_CompleteColor;
		var conditionAnimator = condition.GetComponentInChildren<Animator>();
		conditionAnimator.SetTrigger("Show");
		// Cleared so a later ProcessCompletedConditions does not stop a finished coroutine.
		m_EffectCoroutine = null;
	}

	IEnumerator DestroySelf()
	{
		yield return new WaitForSecondsRealtime(removeWaitTime);
		// Rechecked after the delay because quests may have changed meanwhile.
		if (Quests.All(q => q.complete || q.disabled))
		{
			GetComponentInParent<Log>().OnQuestViewLogDestroyed(this);
			GetComponentInParent<GroupedQuestViewsController>().DestroyView(this);
		}
		else
		{
			Quests.Where(q => q.complete || q.disabled).SelectMany(q => q.Completions).SelectMany(c => c.CompleteConditions).Modify(c =>
			{
				m_Conditions.RemoveItem(c);
			});

			// With no rows left, the entry becomes collapsed and loses its arrow.
			m_HasArrowButton = m_Conditions.Length > 0;
			Collapsed = !m_HasArrowButton;

			ArrowDownButton.gameObject.SetActive(m_HasArrowButton);
			ArrowUpButton.gameObject.SetActive(false);
			ArrowDownButton.transform.parent.gameObject.SetActive(m_HasArrowButton);

			if (!Collapsed)
				ArrowDownButtonPress();

			// The timer stays visible only if an unfinished quest still has an incomplete timed
			// condition that shows time.
			m_HasTimedCondition = Quests.Where(q => !q.complete && !q.disabled)
									  .SelectMany(q => q.Completions)
									  .SelectMany(c => c.CompleteConditions)
									  .Where(c => !c.complete)
									  .Any(c => c is TimedOutCondition && (c as TimedOutCondition).ShowTime);
			m_TimeText.gameObject.SetActive(m_HasTimedCondition);

		}
	}

	public override bool OnQuestsModified(Quest[] quests)
	{
		if (quests == null || Quests == null)
			return false;

		// Only quests held by this view are handled; each completed condition replays its effect.
		Quests.Intersect(quests).Modify(quest =>
		{
			quest.Completions.SelectMany(c => c.CompleteConditions)
				.Where(c => c.complete)
				.Modify(c => OnConditionCompleted(c));
		});

		if (Quests.All(q => q.complete || q.disabled))
		{
			StartCoroutine(DestroySelf());
		}
		// Returns false in every case.
		return false;
	}

	void Start()
	{
		var clips = ConditionCompletion.runtimeAnimatorController.animationClips;
		// Takes the length of the clip named "animation_line_select" for ShowEffect's wait.
		questAnimationTime = clips.FirstOrDefault(c => c.name == "animation_line_select").length;
	}
}
