/*
 * Runs one quest as a state of a behaviour-machine graph. Start hands each valid completion a
 * 1-based index and the OnCompletionComplete callback. LateUpdate calls Activate on every frame,
 * but the m_Activate guard lets its body run only once per enable, and Update ticks the
 * completions only after that. When a completion finishes, the quest becomes complete, grants
 * rewards and runs CompleteActions. It then stores the graph event "FINISHED" plus the
 * completion's index, and LateUpdate sends that event on every later frame until OnEnable clears
 * it. OnSave and OnLoad share one queue order: name, enabled, active, complete, then each
 * completion's own data.
 */
using BehaviourMachine;
using FullInspector;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Yarn.Unity;

[AddComponentMenu("GameplayScripts/GameState/Quest")]
public class Quest : fiStateBehaviour
{
    public string GroupId;
    public bool ShowInLog = true;
    public bool ShowInBook = true;
    /// <summary>
    /// Savable is hidden in the inspector while HideSaved is true, that is, while Header is empty.
    /// </summary>
    [InspectorHideIf(fiLogicalOperator.AND, "HideSaved")]
    public bool Savable = true;

    public event Action<Quest> ActivateEvent;
    public event Action<Quest> CompleteEvent;
    public bool complete { get; private set; }
    public bool active { get; private set; }
    public bool Important;
    public string Header;
    public string Description;
    public List<string> DescriptionVariables;
    public string Notification;
    public NPCData Giver;
    public bool GiverFlag;
    public TextAsset[] LoadDialogs = new TextAsset[0];
    public int MoneyReward;
    public int StateReward;
    public QuestAction[] ActivateActions = new QuestAction[0];
    public QuestCompletion[] Completions = new QuestCompletion[0];
    public QuestAction[] CompleteActions = new QuestAction[0];
    /// <summary>
    /// -1 means no completion has finished; any other value is the graph event id that LateUpdate
    /// sends.
    /// </summary>
    private int m_CompleteEventID = -1;
    /// <summary>
    /// m_WasLoaded is copied from the saved enabled flag in OnLoad and stops Activate from
    /// autosaving a quest restored from a save.
    /// </summary>
    private bool m_Activate, m_WasLoaded;
    private Npc m_QuestGiver;
    private RectTransform m_Icon;

    #region Unity events
    private void Start()
    {
        // Only valid completions use up an index, so for [valid, invalid, valid] the two valid
        // ones get 1 and 2.
        int completionIndex = 0;
        foreach (QuestCompletion c in Completions)
        {
            if (!c.IsValid())
            {
                Debug.LogError("Quest " + stateName + " has null condition reference in completion " + c.id);
                continue;
            }
            else
            {
                c.Init(++completionIndex, OnCompletionComplete);
            }
        }
    }

    private void ShowQuestGiverFlag()
    {
        if (!GiverFlag) return;
        // The first NPC whose Data equals Giver is used; if none is found, no icon or pointer is
        // added.
        m_QuestGiver = Npc.GetAllNpcs().FirstOrDefault(n => n.Data.Equals(Giver));

        if (m_QuestGiver)
        {
            m_Icon = Instantiate(IconsLayer.instance.QuestGiverIcon);
            m_Icon.gameObject.SetActive(true);
            Vector3 offset = new Vector3(0.0f, 0.5f, 0.0f);
            IconsLayer.instance.AddIcon(m_Icon, m_QuestGiver.Anchor, offset);
            IconsLayer.instance.AddPointer(Giver.Photo, m_QuestGiver.Anchor);
            m_Icon.GetComponent<QuestGiverIcon>().Init(m_QuestGiver,
                                                       IconsLayer.instance.GetPointer(m_QuestGiver.Anchor));
        }
    }

    private void HideQuestGiverFlag()
    {
        // Returns early when no flag could have been shown, so RemoveIcon is not called for an
        // icon that was never added.
        if (!GiverFlag || Giver == null || m_QuestGiver == null)
            return;

        // Removal is skipped when IconsLayer.instance is missing or destroyed.
        if (IconsLayer.instance)
        {
            IconsLayer.instance.RemoveIcon(m_Icon, m_QuestGiver.Anchor);
            IconsLayer.instance.RemovePointer(m_QuestGiver.Anchor);
        }
    }

    private void LoadDialogues()
    {
        foreach (TextAsset script in LoadDialogs)
        {
            DialogueRunner.instance.AddScript(script);
        }
    }

    public DateTime activateTime
    {
        get
        {
            DateTimeOffset activateTime = new DateTimeOffset();
            return activateTime.DateTime;
        }
    }

    private void Activate()
    {
        // Called on every LateUpdate, so this guard keeps the body to one run until OnEnable
        // clears m_Activate.
        if (!m_Activate)
        {
            m_Activate = true;

            // Three cases: a fresh quest starts in full; a quest already active, for example one
            // set by OnLoad, only shows the giver flag again; a complete quest runs Complete again
            // for each completion that reports complete.
            if (!active && !complete)
            {
                // Autosave happens only on a real first start: not restored from a save, with a
                // header, and Savable. ActiveQuest is set before Save so the save records it.
                if (!m_WasLoaded && !string.IsNullOrEmpty(Header) && Savable)
                {
                    QuestManager.ActiveQuest = Header;
                    SaveLoadController.instance.Save();
                }

                Debug.Log("Activate quest " + fullStateName);
                active = true;
                LoadDialogues();

                if (ActivateEvent != null)
                    ActivateEvent(this);

                foreach (QuestAction a in ActivateActions)
                {
                    a.Run();
                }
                ShowQuestGiverFlag();
                // Completions are told only after ActivateActions have run and the flag is shown.
                foreach (QuestCompletion c in Completions)
                {
                    c.OnActivate();
                }
            }
            else if (active && !complete)
            {
                ShowQuestGiverFlag();
            }
            else if (complete)
            {
                foreach (QuestCompletion c in Completions)
                {
                    if (c.IsComplete())
                        Complete(c);
                }
            }
        }
    }

    private void Update()
    {
        // Completions are not ticked before Activate has run for this enable.
        if (m_Activate)
        {
            foreach (QuestCompletion c in Completions)
            {
                c.Update();
            }
        }
    }

    private void LateUpdate()
    {
        Activate();
        if (m_CompleteEventID > -1)
        {
            SendEvent(m_CompleteEventID);
        }
    }
    #endregion
    public void InvokeCondition(Type conditionType, params object[] parameters)
    {
        // Forwarded only while the quest is running; each completion decides whether conditionType
        // concerns it.
        if (active && !complete)
        {
            foreach (QuestCompletion c in Completions)
            {
                c.InvokeCondition(conditionType, parameters);
            }
        }
    }

    private void OnCompletionComplete(QuestCompletion c)
    {
        // The flags change before Complete runs, so InvokeCondition ignores later condition calls.
        complete = true;
        active = false;

        // When OverriddenIds is filled, the achievement is picked by the current game mode index;
        // otherwise the single AchievementId is used.
        if (c.OverriddenIds != null && c.OverriddenIds.Length > 0)
            ServicesController.UnlockAchievement(c.OverriddenIds[BalanceSingleton<GameSettings>.instance.CURRENT_MODE]);
        else
        {
            ServicesController.UnlockAchievement(c.AchievementId);
        }

        HideQuestGiverFlag();

        Complete(c);
    }

    private void Complete(QuestCompletion c)
    {
        BehaviourSingleton<Funds>.instance.AddQuestMoney(c.ChangeMoney);
        BehaviourSingleton<Funds>.instance.AddQuestSP(c.ChangeStatePoints);
        if (c.ChangeEndings != null)
        {
            foreach (var v in c.ChangeEndings)
            {
                if (EndGameController.instance.ChangeValue(v.Id, v.Value))
                    Debug.LogError("Quest " + fullStateName + " has wrong ending id " + v.Id);
            }
        }
        foreach (QuestAction a in CompleteActions)
        {
            a.Run();
        }

        if (CompleteEvent != null)
            CompleteEvent(this);

        // The event index is the completion's position plus one, so the second entry of
        // Completions leads to "FINISHED2".
        m_CompleteEventID = GetEventId(Array.IndexOf(Completions, c) + 1);
    }

    /// <summary>
    /// Clears runtime state so that re-enabling the component starts the quest again through
    /// Activate.
    /// </summary>
    private void OnEnable()
    {
        complete = false;
        active = false;
        m_Activate = false;
        m_CompleteEventID = -1;
        Completions.Modify(c => c.Reset());
    }

    #region Validation
    public override void OnValidate()
    {
        base.OnValidate();
        if (!string.IsNullOrEmpty(Header))
        {
            // Headers beginning with "$" count as localised. Any other non-empty header logs an
            // error, and so does a "$" header when both ShowInBook and ShowInLog are off.
            if (Header.StartsWith("$"))
            {
                if (!ShowInBook && !ShowInLog)
                    Debug.LogError(fullStateName + ": not empty header, but quest will not shown");
            }
            else
            {
                Debug.LogError(fullStateName + " header doesn't localised");
            }
        }
        if (Completions != null)
        {
            for (int i = 0; i < Completions.Length; i++)
            {
                if (Completions[i] != null)
                    Completions[i].UpdateId(i + 1);
            }

            // Removes or adds transitions until there is one per completion; each new one is bound
            // to FINISHED(i + 1), which matches the ids given above.
            while (transitions.Length > Completions.Length)
            {
                RemoveTransition(transitions[transitions.Length - 1]);
            }
            if (transitions.Length < Completions.Length)
            {
                for (int i = transitions.Length; i < Completions.Length; i++)
                {
                    AddTransition(GetEventId(i + 1));
                }
            }
        }
    }
    #endregion

    public bool disabled
    {
        get
        {
            // True only when the quest has not started, has not finished and is not enabled.
            return !active && !complete && !enabled;
        }
    }

    private void OnDisable()
    {
        // Disabling a running quest stops it and raises CompleteEvent, so listeners hear of it as
        // they would of a completion.
        if (active && !complete)
        {
            active = false;
            complete = false;
            HideQuestGiverFlag();
            if (CompleteEvent != null)
                CompleteEvent(this);
        }
    }

    private int GetEventId(int i)
    {
        // Looks up the blackboard event named "FINISHED" followed by the number.
        return blackboard.fsmEvents.FirstOrDefault(e => e.name.Equals("FINISHED" + i)).id;
    }

    public void OnSave(Queue<object> data)
    {
        // The order here must match the reads in OnLoad exactly.
        data.Enqueue(fullStateName);
        data.Enqueue(enabled);
        data.Enqueue(active);
        data.Enqueue(complete);
        foreach (QuestCompletion c in Completions)
        {
            c.OnSave(data);
        }
    }

    public void OnLoad(Queue<object> data)
    {
        // Peeks without removing, so on a name mismatch the queue is left untouched for whichever
        // reader comes next.
        object name = data.First();

        if (!name.Equals(fullStateName))
            Debug.LogError("Trying to load wrong quest " + name);
        else
        {
            data.Dequeue();
            // enabled is assigned before active and complete because enabling an active object
            // runs OnEnable, which clears both flags.
            enabled = (bool)data.Dequeue();
            active = (bool)data.Dequeue();
            complete = (bool)data.Dequeue();
            m_WasLoaded = enabled;
            if (active || complete)
            {
                // Dialogue scripts are added again for quests that had started, as Activate would
                // have done.
                LoadDialogues();
            }
            foreach (QuestCompletion c in Completions)
            {
                c.OnLoad(data);
            }
        }
    }

    private bool HideSaved
    {
        get { return string.IsNullOrEmpty(Header); }
    }
}
