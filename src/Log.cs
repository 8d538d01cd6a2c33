/*
 * Singleton quest log. It binds the active quests list to QuestManager's active quests and builds
 * or updates a grouped QuestViewLog per quest. It also coordinates which views are expanded.
 */
using System;
using System.Linq;
using UnityEngine;

public class Log : BehaviourSingleton<Log> {
	public ListView ActiveQuestsList;

    void Start() {
        var viewsController = GetComponent<GroupedQuestViewsController>();
        ActiveQuestsList.SetDataSource(BehaviourSingleton<QuestManager>.instance.activeQuests, (QuestViewLog questView, Quest quest) => {
            viewsController.CreateOrUpdateQuestView(questView, quest, quest.ShowInLog);
        }, true);
    }

    void Update () {
	
	}

    /// <summary>
    /// Presses the arrow-down button on the first view whose quests include the quest; null is
    /// ignored.
    /// </summary>
    public void TryExpandLogView(Quest quest) {
		if (quest == null) {
			return;
		}
        var views = GetComponentsInChildren<QuestViewLog>();
        var view = views.FirstOrDefault(v => v.Quests.Contains(quest));
        if (view) {
            view.ArrowDownButtonPress();
        }
    }

    public bool AllViewsCollapsedExcept(QuestViewLog view) {
        var views = GetComponentsInChildren<QuestViewLog>();
        // With zero or one view, there are no others, so the result is true.
        if (views.Length <= 1) {
            return true;
        }
        // When view has an empty group id, every other view is checked; otherwise only views from
        // other groups are. Returns true if all checked views are collapsed.
        return views.Where(v => view.QuestsGroupId == string.Empty && !v.Equals(view) || v.QuestsGroupId != view.QuestsGroupId)
            .All(v => v.Collapsed);
    }

    public void OnQuestViewLogDestroyed(QuestViewLog view) {
        var others = GetComponentsInChildren<QuestViewLog>().Where(v => v != view);
        // When only one view would remain besides the destroyed one, that view gets an arrow-down
        // press.
        if (others.Count() == 1) {
            others.ToArray()[0].ArrowDownButtonPress();
        }
    }
}
