using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

public class DevicesTests : Play
{
    readonly ITestOutputHelper output;
    public DevicesTests(ITestOutputHelper output) { this.output = output; }
    const string Cell = "SceneGui/shop/items/ShopCell(Clone)#", Action = "SceneGui/player_actions/ActionButton(Clone)#";
    const string Spot = "Building/flat_01/apartment_01/CameraSpot", Options = "SceneGui/dialogue/container/options_right/option(Clone)#";

    static int Count(string item) => Player.instance.inventory.sourceList.Where(i => i.name == item).Sum(i => i.count);
    static bool Interactable(string path) => Host.Find(path).GetComponent<Selectable>().interactable;
    static bool Active(string quest) => QuestManager.instance.activeQuests.Cast<Quest>().Any(q => q.fullStateName == quest);

    /// <summary>Runs the game sped up until the condition holds (at most the given seconds of frames).</summary>
    void FastUntil(System.Func<bool> done, int seconds = 60)
    {
        Run("set SceneGui/hud/speed_up true");
        for (int i = 0; i < seconds && !done(); i++) Run("wait 1");
        Run("set SceneGui/hud/speed_up false");
        Assert.True(done(), "still waiting at " + TimeManager.instance.DateTime);
    }

    /// <summary>Back from the game to the main menu, and Continue loads the last save.</summary>
    void ContinueFromMenu()
    {
        Run("click SceneGui/hud/menu", "click OverlappingWindows/InGameMenu/Exit", "click OverlappingWindows/ExitConfirmation/Yes", "wait 3");
        Assert.Equal("MainMenu", Scene);
        Run("click Menu/MainMenu/Continue", "wait 5");
        Assert.Equal("Game", Scene);
    }

    // ---------- shop ----------

    [Fact]
    public void TheShopSellsForMoneyOrStatePointsAndItsBuyButtonIsOnOnlyWhileThePriceCanBePaid()
    {
        NewGame();
        var shop = Run("click SceneGui/hud/shop", "show SceneGui/shop");
        // camera 50 and tools 30 in money, tap 30 and poster 20 in state points
        Assert.Contains("ShopCell(Clone)/price_money/value: 50\n", shop);
        Assert.Contains("ShopCell(Clone)/price_state_points/value: 20\n", shop);
        Run("click " + Cell + "1/buy", "click " + Cell + "2/buy");
        Assert.Equal((950, 270), (Funds.instance.money, Funds.instance.statePoints));
        Assert.Equal((1, 1), (Count("camera_lvl0"), Count("tap_lvl0")));

        // Taps spend the state points: at 30 left a tap can still be paid, at 0 neither a tap nor a poster.
        for (int i = 0; i < 8; i++) Run("click " + Cell + "2/buy");
        Assert.Equal(30, Funds.instance.statePoints);
        Assert.True(Interactable(Cell + "2/buy"));
        Run("click " + Cell + "2/buy", "wait 2");
        Assert.Equal(0, Funds.instance.statePoints);
        Assert.False(Interactable(Cell + "2/buy"));
        Assert.False(Interactable(Cell + "3/buy"));
        Assert.True(Interactable(Cell + "1/buy"));
        Run("click " + Cell + "3/buy");
        Assert.Equal((0, 0, 10), (Funds.instance.statePoints, Count("poster"), Count("tap_lvl0")));
        Assert.Contains("SceneGui/hud/state_points/value: 0\n", Run("show SceneGui/hud"));

        // Closed and opened again, the cells keep their state; the window closes with the inventory.
        Run("click SceneGui/shop/Close", "click SceneGui/hud/shop");
        Assert.False(Interactable(Cell + "3/buy"));
        Assert.Equal(4, Host.Find("SceneGui/shop/items").transform.childCount);
        NoErrors();
    }

    // ---------- dealer ----------

    [Fact]
    public void TheDealersWaresOpenFromHisDialogueSellAtTheCoefficientsAndNeedTheMoney()
    {
        NewGame();
        // Spend the money down to 20 in the shop: 19 cameras and the tools.
        Run("click SceneGui/hud/shop");
        for (int i = 0; i < 19; i++) Run("click " + Cell + "1/buy");
        Run("click " + Cell + "4/buy", "click SceneGui/shop/Close");
        Assert.Equal(20, Funds.instance.money);

        Run("click Street/Fat_Dealer", "wait 8", "press Space", "wait 1");
        var wares = Run("click " + Options + "1", "wait 2", "show SceneGui/npc_shop");
        Assert.Contains("SceneGui/npc_shop/title: Fat Dealer\n", wares);
        // vodka: 10 × PriceCoef 1 × ForbiddenPriceCoef 2 (the directive forbids it); book: 5 × 1
        Assert.Contains("NpcSaleItemView(Clone)/price: 20\n", wares);
        Assert.Contains("NpcSaleItemView(Clone)/price: 5\n", wares);
        Assert.True(Active("market.dealer"));

        Run("click SceneGui/npc_shop/items/NpcSaleItemView(Clone)#2/buy", "wait 1");
        Assert.Equal((0, 1), (Funds.instance.money, Count("vodka")));
        Assert.Contains("NpcSaleItemView(Clone)/count/value: 2\n", Run("show SceneGui/npc_shop"));
        Assert.False(Active("market.dealer")); // GetItemFromDealerCondition: the next quest wants a book sold
        Assert.True(Active("market.sell"));

        // No money left for the book: the message, and nothing moves.
        Assert.Contains("SceneGui/message_box/Text: Not enough money.\n", Run("click SceneGui/npc_shop/items/NpcSaleItemView(Clone)#1/buy", "show SceneGui/message_box"));
        Assert.Equal((0, 0), (Funds.instance.money, Count("book")));
        Run("click SceneGui/message_box/Ok");

        // The dealer buys from the inventory too: the forbidden vodka at 10 × 1.5.
        Run("click SceneGui/inventory/items/InventoryItemView(Clone)#1/buy", "wait 1");
        Assert.Equal((15, 0), (Funds.instance.money, Count("vodka")));
        Run("click SceneGui/npc_shop/items/NpcSaleItemView(Clone)#1/buy", "wait 1");
        Assert.Equal((10, 1), (Funds.instance.money, Count("book")));
        Run("click SceneGui/npc_shop/Close");
        Assert.False(Host.Find("SceneGui").transform.Find("npc_shop").gameObject.activeSelf);
        NoErrors();
    }

    // ---------- spy cameras and dark zones ----------

    [Fact]
    public void ASpyCameraInAnEmptyFlatLightsItsDarkZoneAndShowsWhatItsTenantDoesBackHome()
    {
        NewGame();
        var flat = Host.Find("Building/flat_01/apartment_01").GetComponent<Apartment>();
        var camera = Host.Find(Spot).GetComponent<CameraDeviceController>();
        var light = Host.Find("Building/flat_01/apartment_01/DarkZone").transform.Find("light_zone").gameObject;
        var man = flat.roomers.Single();
        var woman = Host.Find("Building/flat_02/apartment_02").GetComponent<Apartment>().roomers.Single();
        Run("click SceneGui/hud/shop", "click " + Cell + "1/buy", "click SceneGui/shop/Close");

        // While the tenant is at home the camera cannot go up.
        Run("click " + Spot, "wait 1", "click " + Action + "1", "wait 8");
        Assert.Equal((-1, 1, false), (camera.CurrentLevel(), Count("camera_lvl0"), light.activeSelf));
        Run("click Floors/ground0", "wait 8");

        // In the evening he goes out: up, down and up again.
        FastUntil(() => flat.GetBoundedNpcs().Count == 0);
        Run("click " + Spot, "wait 1", "click " + Action + "1", "wait 8");
        Assert.Equal((0, 0, true), (camera.CurrentLevel(), Count("camera_lvl0"), light.activeSelf));
        Run("click " + Spot, "wait 1", "click " + Action + "1", "wait 4"); // the only thing to do now: take it down
        Assert.Equal((-1, 1, false), (camera.CurrentLevel(), Count("camera_lvl0"), light.activeSelf));
        Run("click " + Spot, "wait 1", "click " + Action + "1", "wait 4", "click Floors/ground0", "wait 8");
        Assert.True(light.activeSelf);

        // Back home, what he does shows in his bubble; his neighbour's stays hidden in her dark flat.
        FastUntil(() => flat.GetBoundedNpcs().Contains(man) && Seen(man), 90);
        Assert.False(Seen(woman));
        NoErrors();
    }

    static bool Seen(Npc npc) =>
        ((BubbleController)typeof(Npc).GetField("m_Bubble", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(npc))
            .GetComponentsInChildren<CanvasRenderer>().Any(c => c.name == "icon" && c.GetAlpha() > 0);

    [Fact]
    public void ASavedCameraComesBackOnLoadAndAnUnknownOneIsReportedAndLeftOut()
    {
        NewGame();
        var save = File.ReadAllText(SaveFile);
        Assert.Contains("\"apartment_02_camera\":[{\"$type\":\"System.Boolean\",\"$content\":true},{\"$type\":\"System.String\",\"$content\":\"null\"}", save);
        File.WriteAllText(SaveFile, save
            .Replace("\"apartment_02_camera\":[{\"$type\":\"System.Boolean\",\"$content\":true},{\"$type\":\"System.String\",\"$content\":\"null\"}", "\"apartment_02_camera\":[{\"$type\":\"System.Boolean\",\"$content\":true},{\"$type\":\"System.String\",\"$content\":\"camera_lvl0\"}")
            .Replace("\"apartment_03_camera\":[{\"$type\":\"System.Boolean\",\"$content\":true},{\"$type\":\"System.String\",\"$content\":\"null\"}", "\"apartment_03_camera\":[{\"$type\":\"System.Boolean\",\"$content\":true},{\"$type\":\"System.String\",\"$content\":\"camera_lvl9\"}"));
        ContinueFromMenu();
        Assert.Equal(0, Host.Find("Building/flat_02/apartment_02/CameraSpot").GetComponent<CameraDeviceController>().CurrentLevel());
        Assert.True(Host.Find("Building/flat_02/apartment_02/DarkZone").transform.Find("light_zone").gameObject.activeSelf);
        var broken = GameObject.Find("Building/flat_03/apartment_03").transform.Find("CameraSpot").GetComponent<CameraDeviceController>();
        Assert.Equal(-1, broken.CurrentLevel());
        output.WriteLine(string.Join("\n", Errors));
        Assert.Equal(new[] { "Cannot load camera device camera_lvl9" }, Errors);
    }

    // ---------- mailbox ----------

    [Fact]
    public void TheMailboxTurnsItsPagesCountsTheLetterReadPopsUpNewMailAndSavesTheNewspaper()
    {
        NewGame();
        var window = Host.Find("Mailbox").GetComponentInChildren<MailboxWindow>(true);
        Assert.True(MailboxController.instance.NewMailIndicator.activeSelf);
        Assert.True(Active("mail.letter"));
        Assert.Equal("newspaper_1", window.NewspaperImage.overrideSprite.name);

        var page = Run("click Mailbox", "wait 1", "click " + Action + "1", "wait 5", "show Mailbox/mailbox_window/page0");
        Assert.Contains("page0/content/face/title: Letter from the Ministry\n", page);
        Assert.True(TimeManager.instance.paused);
        Assert.False(MailboxController.instance.NewMailIndicator.activeSelf);
        Assert.False(Active("mail.letter")); // ReadMailCondition: the letter's face was read

        // A click on the page turns it over and back; the arrows bring the next page up and back.
        Assert.Contains("page0/content/back/title: Rules of the house\n", Run("click Mailbox/mailbox_window/page0", "wait 1", "show Mailbox/mailbox_window/page0"));
        Assert.Contains("page0/content/face/title: Letter from the Ministry\n", Run("click Mailbox/mailbox_window/page0", "wait 1", "show Mailbox/mailbox_window/page0"));
        System.Func<string> top = () => window.Pages.OrderBy(p => p.transform.GetSiblingIndex()).Last().name;
        Run("click Mailbox/mailbox_window/Right", "wait 1");
        Assert.Equal("page1", top());
        Run("click Mailbox/mailbox_window/Left", "click Mailbox/mailbox_window/Left", "wait 1");
        Assert.Equal("page2", top());
        Run("click Mailbox/mailbox_window/Close", "wait 1");
        Assert.False(TimeManager.instance.paused);
        Assert.False(window.gameObject.activeSelf);

        // The new game's autosave holds the newspaper the image showed then, before the news; loaded, the news comes again.
        Assert.Contains("\"mailbox_window\":[{\"$type\":\"System.String\",\"$content\":\"newspaper_0\"}]", File.ReadAllText(SaveFile));
        ContinueFromMenu();
        Assert.Equal("newspaper_1", Host.Find("Mailbox").GetComponentInChildren<MailboxWindow>(true).NewspaperImage.overrideSprite.name);
        Assert.True(MailboxController.instance.NewMailIndicator.activeSelf);
        NoErrors();
    }

    // ---------- telegrams ----------

    [Fact]
    public void AfterThePhonesOrderATelegramComesEachDayAndTheToolsSentHomeEndTheGame()
    {
        NewGame();
        Run("click SceneGui/hud/shop", "click " + Cell + "4/buy", "click SceneGui/shop/Close");
        Call();
        Run("press Space", "wait 1", "press Space", "wait 1");
        Call();
        Run("press Space", "wait 1", "click " + Options + "4", "wait 1", "click " + Options + "2", "wait 1", "press Space", "wait 1");
        // Ordered once, the telegrams are not offered again.
        Call();
        var family = Run("press Space", "wait 1", "click " + Options + "4", "wait 1", "show SceneGui/dialogue");
        Assert.Equal(2, family.Split("option(Clone)/Text: ").Length - 1);
        Assert.DoesNotContain("Let my family send me telegrams.", family);
        Run("click " + Options + "2", "wait 1", "press Space", "wait 1");
        var telegram = Host.Find("SceneGui").transform.Find("telegram").gameObject;
        Assert.False(telegram.activeSelf);

        // Day 2: the debt of 100 can be paid.
        FastUntil(() => telegram.activeSelf, 60);
        var shown = Run("show SceneGui/telegram");
        Assert.Contains("SceneGui/telegram/text: Dear son, your father is ill and medicine is dear. Thank you for the money.\n", shown);
        Assert.Contains("SceneGui/telegram/money/Label: 100 $\n", shown);
        Assert.True(TimeManager.instance.paused);
        if (GameObject.Find("SceneGui/bill")) Run("click SceneGui/bill/Pay"); // the rent falls due the same day
        int money = Funds.instance.money;
        Run("set SceneGui/telegram/money true", "click SceneGui/telegram/Answer");
        Assert.Equal(money - 100, Funds.instance.money);
        Assert.False(telegram.activeSelf);
        Assert.False(TimeManager.instance.paused);

        // Day 3: nothing owed, the tools asked for; sending them ends the game.
        FastUntil(() => telegram.activeSelf, 60);
        shown = Run("show SceneGui/telegram");
        Assert.Contains("SceneGui/telegram/text: Dear son, your father's foreman asks for tools. Thank you for the money.\n", shown);
        Assert.DoesNotContain("telegram/money", shown);
        Assert.True(Interactable("SceneGui/telegram/items/item(Clone)"));
        Run("set SceneGui/telegram/items/item(Clone) true", "click SceneGui/telegram/Answer");
        Assert.Equal(0, Count("tools"));
        Assert.Contains("SceneGui/game_over/text: Your family has what it needed. The game is over.\n", Run("show SceneGui/game_over"));
        Assert.True(TimeManager.instance.paused);
        NoErrors();
    }

    // ---------- posters and the phone ----------

    void Call() => Run("click Building/flat_00/PlayerStuff/phone", "wait 1", "click " + Action + "1", "wait 5");

    [Fact]
    public void TheSpyPhoneRingsForItsQuestAndTheCallAnswersIt()
    {
        NewGame();
        int logged = Debug.Messages.Count;
        var phone = Host.Find("Building/flat_00/PlayerStuff/phone");
        Assert.Equal(1, phone.GetComponentInChildren<Animator>().GetInteger("state"));
        Assert.True(Active("phone.call"));
        Call();
        Assert.Equal(0, phone.GetComponentInChildren<Animator>().GetInteger("state")); // in use
        Assert.Contains("bubble_left/text: Ministry of Order. Landlord, from now on you report to us by this phone.\n", Run("show SceneGui/dialogue"));
        Assert.Contains("bubble_right/text: Understood.\n", Run("press Space", "wait 1", "show SceneGui/dialogue"));
        Run("press Space", "wait 1");
        Assert.True(Active("phone.orders")); // AnswerPhoneCondition
        Assert.Equal(0, phone.GetComponentInChildren<Animator>().GetInteger("state")); // no quest for it now: silent

        // The next call takes the orders.
        Call();
        Assert.Contains("option(Clone)/Text: Nothing. Goodbye.\n", Run("press Space", "wait 1", "show SceneGui/dialogue"));
        Assert.DoesNotContain(Debug.Messages.Skip(logged), m => m.type == LogType.Warning); // the phone's animator has what Npc.Pause sets
        NoErrors();
    }

    [Fact]
    public void APosterGoesUpAndComesDownAndASavedOneIsHungOnLoad()
    {
        NewGame();
        var slot = Host.Find("PosterSlot").GetComponent<PosterController>();
        // Without a poster in the inventory, and none on the wall, the slot offers nothing that can be done.
        Run("click PosterSlot", "wait 1");
        Assert.All(Host.Find("SceneGui/player_actions").GetComponentsInChildren<Button>(), b => Assert.False(b.interactable));
        Run("click SceneGui/hud/shop", "click " + Cell + "3/buy", "click SceneGui/shop/Close");

        Run("click PosterSlot", "wait 1", "click " + Action + "1", "wait 8");
        Assert.Equal((false, 0, 1), (slot.IsEmpty(), Count("poster"), slot.Content.transform.childCount));
        Run("click PosterSlot", "wait 1", "click " + Action + "1", "wait 4"); // only taking it down can be done now
        Assert.Equal((true, 1, 0), (slot.IsEmpty(), Count("poster"), slot.Content.transform.childCount));

        // A save that holds a poster on the wall hangs it again.
        File.WriteAllText(SaveFile, File.ReadAllText(SaveFile).Replace("\"poster_slot\":[{\"$type\":\"System.String\",\"$content\":\"null\"}]", "\"poster_slot\":[{\"$type\":\"System.String\",\"$content\":\"poster\"}]"));
        ContinueFromMenu();
        slot = Host.Find("PosterSlot").GetComponent<PosterController>();
        Assert.Equal((false, 1), (slot.IsEmpty(), slot.Content.transform.childCount));
        NoErrors();
    }
}
