/*
 * Links game time to quests: Start subscribes to the day-start event, and each new day number is
 * passed to the quest manager as a BeginDayCondition. ApplicationQuit loads the main menu scene.
 */
using UnityEngine;

public class Level : BehaviourSingleton<Level>
{
    private void Awake()
    {}

    private void Start()
    {
        TimeManager.instance.DayStartedEvent += OnDayStarted;
    }

    public void ApplicationQuit()
    {
        ChaptersSettings.instance.CurrentSettings.LoadSceneAsync(ChapterSettings.SceneTypes.MainMenu);
    }

    private void OnDayStarted(int day)
    {
        QuestManager.instance.InvokeCondition<BeginDayCondition>(day);
    }

    private void CollectRentAndCosts()
    {
    }
}
