using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameQuestsTests : Play
{
    const string Menu = "click SceneGui/player_actions/ActionButton(Clone)#", Book = "SceneGui/book/pages/";
    static Quest Quest(string name) => QuestManager.instance.GetComponentsInChildren<Quest>(true).First(q => q.fullStateName == name);

    /// <summary>Runs the game sped up until the condition holds.</summary>
    void Fast(System.Func<bool> done)
    {
        Run("set SceneGui/hud/speed_up true");
        for (int i = 0; i < 300 && !done(); i++) Run("wait 0.1");
        Run("set SceneGui/hud/speed_up false");
        Assert.True(done(), "not done at " + TimeManager.instance.DateTime);
    }

    [Fact]
    public void ANewGameActivatesTheFirstQuestWhichAutosavesAndPublishesTheDirective()
    {
        Run("wait 5", "click Menu/MainMenu/NewGame", "wait 1", "hold Space 4", "wait 10");
        Assert.Equal("Game", Scene);
        var quests = QuestManager.instance;
        Assert.Contains(quests.activeQuests.Cast<Quest>(), q => q.fullStateName == "main.intro");
        Assert.Equal("$25000", QuestManager.ActiveQuest);
        var saves = Path.Combine(Home, "Documents", "DefaultCompany", "Game", "Saves");
        Assert.Single(Directory.GetFiles(saves, "*.bin"));
        Assert.Single(Directory.GetFiles(saves, "*.data"));
        var directive = Assert.Single(Directives.instance.publishedDirectives);
        Assert.Equal("dir_1", directive.stateName);
        Assert.True(Directives.instance.IsItemForbidden(InventoryItemBase.FindItem("vodka")));
        Assert.True(Directives.instance.IsActionForbidden(NPCAction.AllNpcActions.First(a => a.name == "drink")));
        NoErrors();
    }

    // ---------- quests ----------

    [Fact]
    public void TalkingToTheTenantEndsTheIntroWhichPaysGivesACameraAndMovesTheLineOnToTheSpyQuest()
    {
        NewGame();
        var money = Funds.instance.money;
        Run("click Floors/ground1", "wait 5", "click Building/flat_01/apartment_01/Door", "wait 0.5", Menu + "2", "wait 8");
        Assert.Contains("QuestViewLog(Clone)/text: A new home", Run("show SceneGui/log"));
        Run("click Building/flat_01/disgasting", "wait 4", "press Space", "wait 1", "press Space", "wait 1", "press Space", "wait 1");
        Assert.True(Quest("main.intro").complete);
        Assert.True(Quest("main.spy").active);
        Assert.Equal(money + 100, Funds.instance.money);
        Assert.Equal(1, Player.instance.inventory.Find("camera_lvl0").count);
        Assert.Equal("tenant_man", Tenant("tenant_man").DialogId); // the complete action gave him his own talk back
        Assert.Equal("$25010", QuestManager.ActiveQuest); // the spy quest saved under its name
        var book = Run("show " + Book + "quests");
        Assert.Contains("list/inactive/QuestView(Clone)/header: A new home\n", book);
        Assert.Contains("list/active/QuestView(Clone)/header: Eyes everywhere\n", book);
        Run("wait 5");
        var log = Run("show SceneGui/log");
        Assert.Contains("QuestViewLog(Clone)/text: Eyes everywhere", log);
        Assert.DoesNotContain("A new home", log);
        NoErrors();
    }

    [Fact]
    public void AnUnpaidFamilyDebtCountsItsHoursDownThenExpiresAndTheSonDies()
    {
        NewGame();
        Call();
        Call(4, 1);
        Assert.True(Quest("phone.order_family").active);
        Assert.Contains("active/QuestView(Clone)/timer/time: 12\n", Run("show " + Book + "quests"));
        Run("set SceneGui/hud/speed_up true", "wait 3", "set SceneGui/hud/speed_up false");
        Assert.Contains("active/QuestView(Clone)/timer/time: 8\n", Run("show " + Book + "quests"));
        Fast(() => Quest("phone.order_family").complete);
        Assert.Contains("inactive/QuestView(Clone)/timer/time: 0\n", Run("show " + Book + "quests"));
        Assert.NotNull(GameObject.Find(Book + "quests/scroll/list/inactive/QuestView(Clone)/expired"));
        Assert.True(Quest("phone.order_death").active);
        Assert.Equal(1, EndGameController.instance.FamilyDeathAnimator.GetInteger("Member")); // the son's cutscene, the clock held
        Assert.True(TimeManager.instance.paused);
        Assert.Equal(1000, Funds.instance.money); // the debt's completion takes money only when paid
        NoErrors();
    }

    // ---------- quest actions ----------

    [Fact]
    public void TheParadeLightsTheLoudspeakerPlaysTheAnthemAndDressesThePlayerUntilItEndsAndTheLightAndAnthemAreSaved()
    {
        Host.Boot(Home, null, true); // a development build, whose I+O+P saves
        NewGame();
        Call();
        var speaker = GameObject.Find("Loudspeaker");
        var skeleton = Player.instance.GetComponentInChildren<SkeletonAnimation>(true);
        Call(5, 1);
        Assert.True(speaker.GetComponent<Animator>().GetBool("on"));
        Assert.True(speaker.GetComponent<AudioSource>().isPlaying);
        Assert.Equal("player_uniform", skeleton.skeletonDataAsset.name);
        Run("press I+O+P", "wait 1");
        Fast(() => Quest("phone.order_parade").complete);
        Assert.False(speaker.GetComponent<Animator>().GetBool("on"));
        Assert.Equal("player", skeleton.skeletonDataAsset.name);

        Run("click SceneGui/hud/menu", "click OverlappingWindows/InGameMenu/Load", "click OverlappingWindows/Saves/List0/LoadButtonTemplate(Clone)", "wait 2");
        Assert.True(GameObject.Find("Loudspeaker").GetComponent<Animator>().GetBool("on"));
        Assert.True(GameObject.Find("Loudspeaker").GetComponent<AudioSource>().enabled); // the anthem's source, switched on by the parade
        Assert.True(Quest("phone.order_parade").active);
        NoErrors();
    }

    [Fact]
    public void TheCurfewPausesAnnasLifeUntilItEndsAndTheInformerOrderSwapsHerData()
    {
        NewGame();
        Call();
        var woman = Tenant("tenant_woman");
        Call(2, 3); // her own life stops while the curfew lasts (go_home and Ivan's drink take a game second or so: not seen)
        Assert.False(woman.Settler);
        Fast(() => Quest("phone.order_curfew").complete);
        Assert.True(woman.Settler);
        Call(2, 4);
        Assert.Equal("tenant_woman_informer", woman.Data.name);
        NoErrors();
    }

    [Fact]
    public void TheBottlePlantedInFlat1EndsThePlantOrderWhoseNextHidesMoreAndTheSeizureTakesThemAll()
    {
        NewGame();
        Call();
        Call(3, 1); // evidence: plant the bottle
        Knock(1);
        EveningOut(); // searching needs the flat without its tenant
        const string Props = "SceneGui/props_inventory/", Flat1 = "click Building/flat_01/apartment_01/Props/";
        int Vodka() => Flat(1).GetProps().Sum(p => p.Inventory.Find("vodka")?.count ?? 0);
        Run("set SceneGui/hud/speed_up false", "click Floors/ground1", "wait 3", Flat1 + "sofa", "wait 1", Menu + "1");
        Until(() => GameObject.Find(Props) != null, 20);
        Run($"drag SceneGui/inventory/items/InventoryItemView(Clone) {Props}items", "wait 0.5");
        Assert.True(Quest("phone.order_plant").complete);
        Assert.Equal(1 + 1 + 3, Vodka()); // his, the planted one, and one each from the flat's, his flat's and his wardrobe's actions
        Run($"click {Props}Close", "wait 1", Flat1 + "wardrobe", "wait 1", Menu + "1");
        Until(() => GameObject.Find(Props) != null, 20);
        Assert.True(Quest("phone.order_find").complete); // searched, the bottle found
        Pick("vodka");
        Run($"click {Props}description/steal/Steal", "wait 0.5"); // only a warning, yet taking counts
        Assert.True(Quest("phone.order_seize").complete);
        Assert.Equal(0, Vodka());
        NoErrors();
    }

    [Fact]
    public void ADestroyedDealerPoliceOrParamedicTakesNoMoreCommandsFromTheDialogues()
    {
        NewGame();
        // Destroyed, they no longer answer the commands of the phone's orders and of a talk to the dealer.
        var (police, doctor) = (Police.instance, GameObject.Find("Paramedic").GetComponentInChildren<Npc>(true));
        Object.Destroy(Tenant("Fat_Dealer").GetComponent<Dealer>());
        Object.Destroy(police);
        Object.Destroy(Paramedic.instance);
        Call();
        Call(1, 3); // arrest Ivan
        Call(2, 6); // sanitation
        Run("click Street/Fat_Dealer", "wait 8", "press Space", "wait 1", "click SceneGui/dialogue/container/options_right/option(Clone)#1", "wait 2");
        Assert.DoesNotContain("npc_shop", Run("show"));
        Assert.All(police.Cops.Append(doctor), c => Assert.False(c.gameObject.activeSelf));
        NoErrors();
    }

    // ---------- directives ----------

    [Fact]
    public void TheSecondDirectiveIsNumberedNextCancelsTheFirstForbidsMoreAndChangesTheTenantsMood()
    {
        NewGame();
        var dirs = Directives.instance;
        var book = InventoryItemBase.FindItem("book");
        Assert.False(dirs.IsItemForbidden(book));
        var (man, woman) = (Tenant("tenant_man"), Tenant("tenant_woman"));
        var before = (man.Stats.Mood, man.Stats.Patriotism, woman.Stats.Mood, woman.Stats.Patriotism);

        // The main line to its report, whose failure publishes the second directive.
        var quests = QuestManager.instance;
        quests.InvokeCondition<DialogueCondition>("intro_done");
        Run("wait 0.2");
        quests.InvokeCondition<InstallSpyDeviceCondition>(InventoryItemBase.FindItem("camera_lvl0"), man.apartment, -1); // as the camera is put up
        Run("wait 0.2");
        quests.InvokeCondition<FindInfoCondition>(man.Data, InventoryItemBase.FindItem("vodka"));
        Run("wait 0.2");
        quests.InvokeCondition<SendReportCondition>(man, new[] { "vodka" }, SendReportCondition.ReportState.Fail);
        Run("wait 0.2");
        Assert.Equal(new[] { "dir_2 2", "dir_1 1" }, dirs.publishedDirectives.Select(d => d.stateName + " " + d.number));
        Assert.Equal(new[] { "dir_2" }, dirs.activeDirectives.Select(d => d.stateName));
        Assert.True(dirs.directives.First(d => d.stateName == "dir_1").canceled);
        Assert.True(dirs.IsItemForbidden(book));
        Assert.True(dirs.IsActionForbidden(NPCAction.AllNpcActions.First(a => a.name == "drink")));
        // Holeric Ivan: mood -10; phlegmatic Anna: mood -5, patriotism +10 (each kept within 0..100).
        Assert.Equal((Mathf.Max(0, before.Item1 - 10), before.Item2, Mathf.Max(0, before.Item3 - 5), before.Item4 + 10), (man.Stats.Mood, man.Stats.Patriotism, woman.Stats.Mood, woman.Stats.Patriotism));
        // The Book lists the newest first, each with its number and the day it was issued.
        Run("click SceneGui/hud/book", "wait 1", "click " + Book + "directives/tab");
        Assert.Equal(new[] { "Directive No. 2 Issued 1 January 1984", "Directive No. 1 Issued 1 January 1984" },
            GameObject.Find(Book + "directives/content/list").transform.Cast<Transform>().Where(t => t.gameObject.activeSelf)
                .Select(t => t.Find("number").GetComponent<UnityEngine.UI.Text>().text + " " + t.Find("date").GetComponent<UnityEngine.UI.Text>().text));
        NoErrors();
    }
}
