/*
 * Completes as soon as it is activated if any quest in QuestManager's active or inactive lists has
 * a state name equal to StateName; CheckCondition runs the same test on demand.
 */
using FullInspector;
using System.Linq;
using BehaviourMachine;

[TaggedProperty("-> Quest")]
public class StartedQuestCondition : QuestCondition
{
    public readonly string StateName;

    public override void OnActivated()
    {
        if (CheckQuests())
            OnComplete();
    }

    public bool CheckCondition()
    {
        return CheckQuests();
    }

    private bool CheckQuests()
    {
        IObservableCollection<Quest> actives =
            BehaviourSingleton<QuestManager>.instance.activeQuests as IObservableCollection<Quest>;
        IObservableCollection<Quest> inactives =
            BehaviourSingleton<QuestManager>.instance.inactiveQuests as IObservableCollection<Quest>;

        return actives.Concat(inactives).Any(q => q.stateName == StateName);
    }
}
