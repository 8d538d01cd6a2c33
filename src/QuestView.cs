/*
 * Displays one quest, or several sharing a GroupId, as a card. AddQuest appends the quest,
 * rewrites the header, text and giver photo from it, sums rewards over every held quest and adds
 * its shown conditions one frame at a time. Conditions report text and completion back through
 * callbacks. A timed condition flagged ShowTime drives the hours counter and the expiry stamp.
 * OnEnable and OnQuestsModified re-apply completion marks, and OnQuestsModified also tells the
 * controller whether the card no longer belongs in its list.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class QuestView : GroupedQuestView
{
	public Text m_Header;
	public Text m_Text;
	public GameObject m_ConditionsHeader;
	public ListView m_Conditions;
	public Color m_CompleteColor;
	public Text m_TimeText;
	public Animator m_TimeAnimator;
	public Image m_CompletePrint;
	public Image m_ExpiredPrint;
	public Image m_GiverImage;

	public GameObject m_RewardTitle;
	public GameObject m_RewardPlate;
	public GameObject m_RewardMoney;
	public GameObject m_RewardState;

	public GameObject[] m_Circles = new GameObject[3];
	public float[] m_Thresholds = new float[] { 1f, 0.6f, 0.2f, 0f };

	bool m_HasConditions;

	public override IEnumerator AddQuest(Quest quest)
	{
		// Only the first quest clears rows already in the condition list; later grouped quests
		// append.
		if (Quests.Count == 0)
			m_Conditions.Clear();
		Quests.Add(quest);

		m_Header.text = LC.T(quest.Header);
		// Each description variable is looked up in GameSettings and passed in order as a format
		// argument for the localized text.
		m_Text.text = string.Format(LC.T(quest.Description), quest.DescriptionVariables.Select((v) => { return (object)BalanceSingleton<GameSettings>.instance.FindDialogueVar(v); }).ToArray());
		m_TimeAnimator.gameObject.SetActive(false);

		if (quest.Giver)
			m_GiverImage.sprite = quest.Giver.Photo;

		// Totals cover every held quest, so a group card shows the group's reward. A zero total
		// hides its icon, and both totals zero hide the whole reward block.
		int moneyReward = Quests.Select(q => q.MoneyReward).Sum();
		int stateReward = Quests.Select(q => q.StateReward).Sum();

		m_RewardMoney.GetComponentInChildren<Text>().text = moneyReward.ToString();
		m_RewardMoney.SetActive(moneyReward != 0);
		m_RewardState.GetComponentInChildren<Text>().text = stateReward.ToString();
		m_RewardState.SetActive(stateReward != 0);

		m_RewardTitle.SetActive(moneyReward != 0 || stateReward != 0);
		m_RewardPlate.SetActive(moneyReward != 0 || stateReward != 0);

		foreach (QuestCompletion qc in quest.Completions)
		{
			// The coroutine pauses a frame per completion and per condition, so the card may be
			// destroyed meanwhile; hence the check on this before the final step.
			yield return new WaitForEndOfFrame();

			if (qc.Show)
			{
				m_HasConditions = true;

				foreach (QuestCondition qCondition in qc.CompleteConditions)
				{
					m_Conditions.Insert(qCondition, (Transform tr, QuestCondition condition) =>
					{
						condition.ListenChanges((string _description) =>
						{
							if (tr)
								tr.Find("text").GetComponent<Text>().text = _description;
						});
						condition.CompleteEvent += OnConditionCompleted;
					});

					yield return new WaitForEndOfFrame();
				}
			}

			Misc.Modify(qc.CompleteConditions.OfType<TimedOutCondition>().Where((condition) =>
			{
				return condition.ShowTime;
			}), (TimedOutCondition condition) =>
			{
				m_TimeAnimator.gameObject.SetActive(true);
				m_ExpiredPrint.gameObject.SetActive(false);

				condition.Tick += (float _remaining, float _time) =>
				{
					// Remaining time comes in seconds and shows as whole hours rounded up: 5400
					// gives 2. koeff rises from 0 to 1 as time passes: 1800 left of 7200 gives
					// 0.75.
					m_TimeText.text = Mathf.CeilToInt(_remaining / 3600f).ToString();
					if (m_TimeAnimator.isInitialized)
						m_TimeAnimator.SetFloat("koeff", 1 - _remaining / _time);
				};

				condition.CompleteEvent += (Condition _c) =>
				{
					SetExpired();
				};

				// A condition already complete gets the expired stamp now rather than waiting for
				// its event.
				if (condition.complete)
					SetExpired();
			});
		}

		if (this && m_ConditionsHeader)
			m_ConditionsHeader.SetActive(m_HasConditions);
	}

	public void OnSelect()
	{
		BehaviourSingleton<Log>.instance.TryExpandLogView(Quests.FirstOrDefault());
	}

	void OnConditionCompleted(Condition _c)
	{
		var tr = m_Conditions.GetItem(_c);

		// Rows that are missing or hidden are skipped; OnEnable re-applies marks once the card is
		// visible.
		if (tr && tr.gameObject.activeInHierarchy)
		{
			tr.GetComponentInChildren<Text>().color = m_CompleteColor;
			Animator anim = tr.GetComponentInChildren<Animator>();
			anim.SetTrigger("Show");
		}
	}

	void SetExpired()
	{
		m_ExpiredPrint.gameObject.SetActive(true);
		m_TimeText.text = "0";
	}

	void OnEnable()
	{
		Misc.Modify(Quests.SelectMany((q) => {
			return q.Completions;
		}).SelectMany((c) => {
			return c.CompleteConditions;
		}), (QuestCondition condition) => {
			if (condition.complete)
				OnConditionCompleted(condition);
		});
	}

	public override bool OnQuestsModified(Quest[] quests)
	{
		if (quests == null || Quests == null)
			return false;
		Misc.Modify(Quests.Intersect(quests), (quest) => {
			Misc.Modify(quest.Completions.SelectMany((c) => {
				return c.CompleteConditions;
			}).Where((c) => {
				return c.complete;
			}), (c) => {
				OnConditionCompleted(c);
			});
		});

		if (Quests.Count == 0)
			return false;

		// True means the card should leave this list. For a single quest, the active list drops it
		// once complete or disabled, and the inactive list drops it while it is neither. For a
		// group, the active list waits until every quest is done or disabled, and the inactive
		// list drops it as soon as any quest is still open.
		if (string.IsNullOrEmpty(Quests[0].GroupId))
			return ActiveQuests && (Quests[0].complete || Quests[0].disabled)
				|| !ActiveQuests && (!Quests[0].complete && !Quests[0].disabled);
		return ActiveQuests && BehaviourSingleton<QuestManager>.instance.GetQuestsGroup(Quests[0].GroupId).All((q) => { return q.complete || q.disabled; })
				|| !ActiveQuests && BehaviourSingleton<QuestManager>.instance.GetQuestsGroup(Quests[0].GroupId).Any((q) => { return !q.complete && !q.disabled; });
	}
}
