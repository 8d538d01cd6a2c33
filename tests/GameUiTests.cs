using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameUiTests : Play
{
    [Fact]
    public void ANewGameReachesTheGameWithTheHudShowingTheDateAndTheMoney()
    {
        Run("wait 5", "click Menu/MainMenu/NewGame", "wait 1", "hold Space 4", "wait 3");
        Assert.Equal("Game", Scene);
        var date = TimeManager.instance.DateTime;
        var hud = Run("show SceneGui/hud");
        Assert.Contains("SceneGui/hud/date: " + date.Day + " " + Misc.MonthToString(date.Month) + "\n", hud);
        Assert.Contains("SceneGui/hud/money/value: " + Funds.instance.money + "\n", hud);
        NoErrors();
    }

    [Fact]
    public void AConditionDoneEarlierDoesNotReopenItsQuestInTheLogWhenAnotherQuestChanges()
    {
        NewGame();
        const string Flat3 = "click SceneGui/book/pages/dossier/back/index/apartments/DossierApartmentInfo(Clone)#4/long/action";
        Run("click SceneGui/hud/speed_up", "click SceneGui/hud/book", "wait 1", "click SceneGui/book/pages/dossier/tab");
        Run(Flat3, "wait 2.5", Flat3, "wait 0.5", "click SceneGui/rent/Rent", "click SceneGui/hud/book", "set SceneGui/hud/speed_up false", "wait 1");
        // The welcome quest's book handed over, as the talk's <<give_item book>> reports it; the talk itself is still to come.
        QuestManager.instance.InvokeCondition<GiveFromInventoryObjectCondition>(Player.instance.inventory.Find("book"));
        var welcome = Host.Find("SceneGui/log").GetComponentsInChildren<QuestViewLog>().Single(v => v.Quests.Any(q => q.stateName == "welcome"));
        Run("wait 2");
        Assert.False(welcome.Collapsed);
        Call(); // answered, the phone's quest ends: its entry opens and closes the others
        Run("wait 3");
        Assert.True(welcome.Collapsed);
        Call(4, 2); // the telegrams ordered: only quests the log leaves out change
        Run("wait 2");
        Assert.True(welcome.Collapsed);
        NoErrors();
    }

    [Fact]
    public void AnItemSentHomeInATelegramsAnswerIsNotTakenAgainByTheNextAnswer()
    {
        Host.Boot(Home, null, true); // a development build, whose cheats give every item
        NewGame();
        var telegrams = Host.Find("SceneGui").GetComponentInChildren<TelegramsController>(true);
        telegrams.Init(); // as the phone's telegrams order does
        Run("press I"); // the cheats show from the start
        telegrams.ShowNext(5); // the fifth day's telegram asks for the book
        Run("set SceneGui/telegram/items/item(Clone) true", "click SceneGui/telegram/Answer");
        Assert.Equal(0, Player.instance.inventory.Find("book")?.count ?? 0);
        Run("press I");
        int books = Player.instance.inventory.Find("book").count;
        telegrams.ShowNext(6);
        Run("click SceneGui/telegram/Answer"); // nothing sent this time
        Assert.Equal(books, Player.instance.inventory.Find("book")?.count);
        NoErrors();
    }

    class Pulsed : MonoBehaviour, IPulseImage
    {
        public MonoBehaviour GetObject() => this;
        public Image GetImage() => GetComponent<Image>();
    }

    [Fact]
    public void APulseUnderAHiddenParentStillCallsBack()
    {
        Run("wait 5");
        var hidden = new GameObject("hidden");
        hidden.SetActive(false);
        var pulsed = new GameObject("pulsed", typeof(Image)).AddComponent<Pulsed>();
        pulsed.transform.SetParent(hidden.transform);
        bool called = false;
        pulsed.PulseImage(() => called = true);
        Assert.True(called);
        NoErrors();
    }
}
