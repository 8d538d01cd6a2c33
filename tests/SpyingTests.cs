// The dossier, the player and the context menu, props, the inventory — played from a new game.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class SpyingTests : Play
{
    const string Menu = "click SceneGui/player_actions/ActionButton(Clone)#"; // + n: the context menu's n-th button
    const string Flat1Props = "Building/flat_01/apartment_01/Props/";
    const string Props = "SceneGui/props_inventory/", Option = "click SceneGui/dialogue/container/options_right/option(Clone)#";
    static Npc Man => Tenant("tenant_man");
    static NpcDossier Dossier(Npc npc) => global::Dossier.instance.GetDossier(npc);
    static int Count(string item) => Player.instance.inventory.Find(item)?.count ?? 0;
    static bool Active(string path) => GameObject.Find(path) != null;



    /// <summary>Edits the last save (old, new) and loads it from the main menu with Continue.</summary>
    void Load(string old, string @new)
    {
        var save = System.IO.File.ReadAllText(SaveFile);
        Assert.Contains(old, save);
        System.IO.File.WriteAllText(SaveFile, save.Replace(old, @new));
        Run("click SceneGui/hud/menu", "click OverlappingWindows/InGameMenu/Exit", "click OverlappingWindows/ExitConfirmation/Yes", "wait 3", "click Menu/MainMenu/Continue", "wait 5");
        Assert.Equal("Game", Scene);
    }

    /// <summary>Asks the tenant of flat 1 about his evenings: he owns up to drinking (addinfo drink).</summary>
    void Evenings() => Run("click Building/flat_01/disgasting", "wait 4", "press Space", "wait 1", Option + "1", "wait 1", "press Space", "wait 1", "press Space", "wait 1");

    [Fact]
    public void ABubbleOrTheAddinfoCommandPutsAForbiddenThingOrAnInterestIntoTheDossierOnceAndPays()
    {
        NewGame();
        // A save with a spy camera in flat 1: its tenant's bubbles can be clicked while he is at home.
        Load("\"apartment_01_camera\":[{\"$type\":\"System.Boolean\",\"$content\":true},{\"$type\":\"System.String\",\"$content\":\"null\"}",
            "\"apartment_01_camera\":[{\"$type\":\"System.Boolean\",\"$content\":true},{\"$type\":\"System.String\",\"$content\":\"camera_lvl0\"}");
        var bubble = (BubbleController)typeof(Npc).GetField("m_Bubble", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Man);
        int sp = Funds.instance.statePoints;
        Run("click SceneGui/hud/speed_up");
        Until(() => bubble.IsInteractive() && Man.CanClickBubble(Vector3.zero) && bubble.transform.Find("action/frame").gameObject.activeInHierarchy, 10);
        var clones = IconsLayer.instance.transform.Cast<Transform>().Where(t => t.name == bubble.name && t.gameObject.activeInHierarchy).ToList();
        var action = Man.CurrentAction.name; // drinking (forbidden) or reading (his interest)
        Run($"click IconsLayer/{bubble.name}#{clones.IndexOf(bubble.transform) + 1}/action/frame", "wait 0.5");
        Assert.True(Dossier(Man).HasAction(action));
        Assert.Equal(action == "read_book" ? 1 : 0, Dossier(Man).interests.Count());
        Assert.Equal(sp + 10, Funds.instance.statePoints);
        Assert.False(Man.CanClickBubble(Vector3.zero)); // noted: the bubble no longer takes a click
        Assert.Contains("SceneGui/book/pages/dossier/back/npc_dossier/name: " + Man.GetName(), Run("show SceneGui/book"));
        Run("click SceneGui/hud/book", "wait 1");

        // Asked about his evenings (after the first quest's talk) he owns up to drinking: noted and paid unless his bubble told it.
        Run("set SceneGui/hud/speed_up false");
        Knock(1);
        Run("click Building/flat_01/disgasting", "wait 4", "press Space", "wait 1", "press Space", "wait 1", "press Space", "wait 1");
        Evenings();
        Assert.True(Dossier(Man).HasAction("drink"));
        Assert.Equal(sp + (action == "drink" ? 10 : 20), Funds.instance.statePoints);
        Evenings();
        Assert.Equal(sp + (action == "drink" ? 10 : 20), Funds.instance.statePoints);
        NoErrors();
    }

    /// <summary>Searches the props from its context menu: the player walks up to it and opens its window.</summary>
    void Search(string props)
    {
        Run($"click {props}", "wait 1", Menu + "1");
        Until(() => Active(Props), 20);
    }


    [Fact]
    public void SearchedPropsLetTakeStealNoteAndDropItemsAndTheStealLimitCallsThePolice()
    {
        NewGame();
        Knock(1);
        EveningOut();
        Run("set SceneGui/hud/speed_up false", "click Floors/ground1", "wait 3");
        string vodkaIn = Holder("vodka"), bookIn = Holder("book"), moneyIn = Holder("money_100");
        Search(Flat1Props + vodkaIn);
        Pick("vodka");
        Assert.Contains(Props + "description/info: Forbidden! Note it in the dossier\n", Run("show " + Props));
        Run($"click {Props}description/info", "wait 1");
        Assert.True(Dossier(Man).HasItem(Resources.Load<InventoryItem>("vodka")));
        Assert.True(Active("SceneGui/book/pages/dossier/back/npc_dossier"));
        Run("click SceneGui/hud/book", "wait 1");
        // The first steal only warns; the next one takes the vodka.
        Run($"click {Props}description/steal/Steal", "wait 0.5");
        Assert.Contains("SceneGui/message_box/Text: Taking the tenants' things is theft.", Run("show SceneGui/message_box"));
        Assert.Equal(0, Count("vodka"));
        Run("click SceneGui/message_box/Ok", $"click {Props}description/steal/Steal", "wait 0.5");
        Assert.Equal(1, Count("vodka"));
        Run($"click {Props}Close", "wait 0.5");
        // Money is taken freely, the book's steal is over the limit (2 x 2 > 3): the police come.
        Search(Flat1Props + moneyIn);
        Pick("money_100");
        Run($"click {Props}description/take/Take", "wait 0.5");
        Assert.Equal(1100, Funds.instance.money);
        Assert.Equal(0, Player.instance.GlobalPenalties);
        Assert.False(Active(Props + "take_all")); // no taking all in a tenant's flat
        // The vodka dropped back in from the inventory.
        Run($"drag SceneGui/inventory/items/InventoryItemView(Clone) {Props}items", "wait 0.5");
        Assert.Equal(0, Count("vodka"));
        Assert.Contains(Props + "items/PropsInventoryItemView(Clone)/name: Vodka\n", Run("show " + Props));
        if (bookIn != moneyIn) Run($"click {Props}Close", "wait 0.5");
        if (bookIn != moneyIn) Search(Flat1Props + bookIn);
        Pick("book");
        Run($"click {Props}description/steal/Steal", "wait 0.5");
        Assert.Equal(1, Count("book"));
        Assert.Equal(1, Player.instance.GlobalPenalties);
        Assert.False(Active(Props));
        // The cop's talk ends in a beating and a medical bill.
        Until(() => Run("show SceneGui/dialogue").Contains("bubble_left/text: We will see what the police say about that!"));
        Run("press Space");
        Until(() => Active("SceneGui/bill"));
        Assert.Equal("SceneGui/bill/Money: 100\nSceneGui/bill/Pay/Text: Pay\nSceneGui/bill/Reason: Medical treatment\n", Run("show SceneGui/bill").Split("SceneGui/bill/Receiver")[0]);
        Run("click SceneGui/bill/Pay");
        Assert.Equal(1000, Funds.instance.money);
        NoErrors();
    }

    static string[] Quests => QuestManager.instance.activeQuests.Cast<Quest>().Select(q => q.fullStateName).ToArray();

    [Fact]
    public void NotingTheTenantsVodkaFromHisFurnitureCompletesTheDossierQuestButHisBookDoesNot()
    {
        NewGame();
        Knock(1);
        Run("click Building/flat_01/disgasting", "wait 4", "press Space", "wait 1", "press Space", "wait 1", "press Space", "wait 1"); // the first quest's talk
        EveningOut();
        // The camera he was given, put up in the empty flat: the next quest asks for his vodka or his drinking.
        Run("set SceneGui/hud/speed_up false", "click Floors/ground1", "wait 3", "click Building/flat_01/apartment_01/CameraSpot", "wait 0.5");
        Run(Menu + "1");
        Until(() => Quests.Contains("main.dossier"), 10);
        int sp = Funds.instance.statePoints;
        string vodkaIn = Holder("vodka"), bookIn = Holder("book");
        Search(Flat1Props + bookIn);
        Pick("book");
        Run($"click {Props}description/info", "wait 1", "click SceneGui/hud/book", "wait 1");
        Assert.Single(Dossier(Man).interests); // his interest noted, but the quest asks for something else
        Assert.Contains("main.dossier", Quests);
        if (bookIn != vodkaIn) Run($"click {Props}Close", "wait 0.5");
        if (bookIn != vodkaIn) Search(Flat1Props + vodkaIn);
        Pick("vodka");
        Run($"click {Props}description/info", "wait 1");
        Assert.DoesNotContain("main.dossier", Quests);
        Assert.Contains("main.report", Quests);
        Assert.Equal(sp + 10 + 10 + 20, Funds.instance.statePoints); // each note, and the quest's completion
        NoErrors();
    }

    [Fact]
    public void TakeAllTakesBackEverythingThePlayerPutInHisOwnShelf()
    {
        NewGame();
        Run("click SceneGui/hud/shop", "click SceneGui/shop/items/ShopCell(Clone)#1/buy", "click SceneGui/shop/items/ShopCell(Clone)#1/buy", "click SceneGui/shop/items/ShopCell(Clone)#2/buy", "click SceneGui/shop/Close");
        Search("Building/flat_00/apartment_00/Props/shelf");
        Assert.False(Active(Props + "take_all")); // an empty shelf: nothing to take
        // The bought things put in one by one, then taken all at once (the second camera too).
        for (int i = 0; i < 3; i++) Run($"drag SceneGui/inventory/items/InventoryItemView(Clone) {Props}items", "wait 0.5");
        var shelf = Host.Find("Building/flat_00/apartment_00/Props/shelf").GetComponent<SearchableProps>();
        Assert.Equal("camera_lvl0:2 tap_lvl0:1", string.Join(" ", shelf.Inventory.Select(i => i.name + ":" + i.count).OrderBy(x => x)));
        Assert.Equal(0, Count("camera_lvl0") + Count("tap_lvl0"));
        Run($"click {Props}take_all/TakeAll", "wait 0.5");
        Assert.Equal((2, 1), (Count("camera_lvl0"), Count("tap_lvl0")));
        Assert.Empty(shelf.Inventory);
        Assert.False(Active(Props + "take_all"));
        NoErrors();
    }

    [Fact]
    public void AnActionInTheDossierAndADirectiveThatForbidsNoActionOrNoObjectBreakNoCheck()
    {
        NewGame();
        var dir = Directives.instance.activeDirectives.Single();
        var (vodka, drink) = (InventoryItemBase.FindItem("vodka"), NPCAction.AllNpcActions.First(a => a.name == "drink"));
        Dossier(Man).AddAction(drink);
        Dossier(Man).AddItem(vodka);
        Assert.Equal(new[] { vodka }, Dossier(Man).GetForbiddenItems());
        dir.ForbiddenActions = null;
        var report = new Raport(Man, LC.T(577), 1, dir.number, Misc.ToString(dir.Date, false), new[] { new DossierItem(drink, Man) });
        Assert.Equal((false, true, false, false), (Directives.instance.IsActionForbidden(drink), Directives.instance.IsItemForbidden(vodka), dir.IsForbidden(drink), report.Check(1).Success));
        dir.ForbiddenObjects = null;
        Assert.Equal((false, false), (Directives.instance.IsItemForbidden(vodka), dir.IsForbidden(vodka)));
        NoErrors();
    }
}
