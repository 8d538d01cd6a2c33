using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class TenantsTests : Play
{
    const string Flats = "SceneGui/book/pages/dossier/back/index/apartments/DossierApartmentInfo(Clone)#";
    static string[] Quests => QuestManager.instance.activeQuests.Cast<Quest>().Select(q => q.fullStateName).ToArray();

    /// <summary>A new game at ten times the speed, the Book open at its dossier page (a row per flat, #1 the player's).</summary>
    void NewGameAtTheDossier()
    {
        NewGame();
        Run("click SceneGui/hud/speed_up", "click SceneGui/hud/book", "wait 1", "click SceneGui/book/pages/dossier/tab");
    }

    // ---------- rent, repair ----------

    [Fact]
    public void RepairingTheBrokenFlatThenRentingItBringsTheCandidateByBusWhoAfterALoadGoesOutInTheEvening()
    {
        Host.Boot(Home, null, true); // a development build, whose I+O+P saves
        NewGameAtTheDossier();
        Assert.DoesNotContain("/action", Run("show " + Flats + "2")); // flat 1, rented: nothing to repair or rent
        var flat = Flat(3);
        var candidate = Tenant("candidate");
        Assert.Contains("action/price/value: 300\n", Run("show " + Flats + "4"));
        Run("click " + Flats + "4/long/action", "wait 0.5");
        Assert.Equal(700, Funds.instance.money);
        Assert.True(flat.repairing);
        Assert.Contains("flat_03/apartment_03/labels/timer/text: ", Run("show Building/flat_03"));
        Run("click " + Flats + "4/long/action"); // a flat under repair has nothing to buy
        Assert.Equal(700, Funds.instance.money);
        Run("wait 2");
        Assert.True(flat.CanRent());
        Assert.Contains("flat.rent", Quests);
        Assert.DoesNotContain("flat.repair", Quests);

        var window = Run("click " + Flats + "4/long/action", "wait 0.5", "show SceneGui/rent");
        Assert.Contains("npc(Clone)/name: Boris Kuznetsov\n", window);
        Assert.Contains("npc(Clone)/job: Worker. Age 30\n", window);
        Assert.DoesNotContain("SceneGui/rent/empty", window);
        Run("click SceneGui/rent/Rent", "wait 0.5");
        Assert.DoesNotContain("SceneGui/rent", Run("show"));
        Assert.Equal(new[] { candidate }, flat.roomers);
        Assert.Empty(NPCRespawnController.instance.ads);
        Assert.Contains("flat.welcome", Quests);
        Assert.Equal(750, Funds.instance.money); // the rent quest's reward
        Assert.True(candidate.IsPaused()); // waiting for the bus
        Run("wait 1.5");
        Assert.False(candidate.IsPaused());
        for (int i = 0; i < 30 && !flat.GetBoundedNpcs().Contains(candidate); i++) Run("wait 0.1"); // home from the bus stop
        Assert.Contains(candidate, flat.GetBoundedNpcs());
        Assert.Equal("flat_03", candidate.transform.parent.name);
        Assert.Same(flat, candidate.CurrentApatment); // in through the neighbours' flats' boxes, each left before the next is entered

        // Saved and loaded, he still walks and can be clicked (saved where he stands: loaded mid-way, his walk would start before his agent is back).
        Until(() => candidate.Target && (candidate.transform.position - candidate.Target.position).magnitude <= 0.1f, 60, false);
        SaveAndLoad();
        candidate = Tenant("candidate");
        Assert.True(candidate.GetComponent<UnityEngine.AI.NavMeshAgent>().enabled && candidate.GetComponent<Collider>().enabled);
        Until(() => candidate.CurrentAction?.name == "go_out" && !Flat(3).GetBoundedNpcs().Contains(candidate)); // and out to work
        NoErrors();
    }

    const string Actions = "SceneGui/player_actions/ActionButton(Clone)#";
    const string Fast = "set SceneGui/hud/speed_up true"; // till the player's next action
    const string Options = "SceneGui/dialogue/container/options_right/option(Clone)#";

    /// <summary>Takes the phone in the player's flat and picks the Ministry's orders by their option numbers.</summary>
    void Phone(params int[] options) =>
        Run(new[] { "click Building/flat_00/PlayerStuff/phone", "wait 0.5", "click " + Actions + "1", Fast, "wait 2", "press Space", "wait 0.5" }
            .Concat(options.SelectMany(n => new[] { "click " + Options + n, "wait 0.5" })).Concat(new[] { "press Space", "wait 0.5" }).ToArray());

    // ---------- move out ----------


    [Fact]
    public void EvictedTenantsLeaveTheirThingsInTheOutBoxAndTheCamerasGoBackToThePlayer()
    {
        NewGame();
        // A save with a spy camera up in flat 2 (she never goes out, so it can only have gone up earlier).
        var save = File.ReadAllText(SaveFile);
        const string NoCamera = "\"apartment_02_camera\":[{\"$type\":\"System.Boolean\",\"$content\":true},{\"$type\":\"System.String\",\"$content\":\"null\"}";
        Assert.Contains(NoCamera, save);
        File.WriteAllText(SaveFile, save.Replace(NoCamera, NoCamera.Replace("\"null\"", "\"camera_lvl0\"")));
        Run("click SceneGui/hud/menu", "click OverlappingWindows/InGameMenu/Exit", "click OverlappingWindows/ExitConfirmation/Yes", "wait 3", "click Menu/MainMenu/Continue", "wait 5");
        var flat = Flat(2);
        var woman = Tenant("tenant_woman");
        var spot = flat.GetComponentInChildren<CameraDeviceController>();
        Assert.Equal((0, 1), (spot.CurrentLevel(), flat.GetProps().Sum(p => p.Inventory.Count()))); // her book on a shelf
        Phone(); // the first call: the Ministry introduces itself
        Phone(2, 1); // about the tenants: evict flat 2
        Assert.Contains("phone.order_evict", Quests);
        Assert.Equal("move_out", woman.CurrentAction?.name);
        for (int i = 0; i < 20 && woman.apartment; i++) Run("wait 0.5"); // off to the bus stop with her bag

        Assert.Equal("RecentNpcs", woman.transform.parent.name);
        Assert.Empty(flat.roomers);
        Assert.Equal(new[] { "book" }, flat.m_OutBox.Inventory.Select(i => i.name));
        Assert.Empty(flat.GetProps().SelectMany(p => p.Inventory));
        Assert.False(flat.m_OutBox.gameObject.activeSelf); // shown only when a tenant is dead or arrested
        Assert.Equal((-1, 1), (spot.CurrentLevel(), Player.instance.inventory.Find("camera_lvl0")?.count));
        Assert.True(flat.IsBroken());
        Assert.Contains("phone.orders", Quests); // ApartmentEmpty ended the order
        NoErrors();

        // Evicting the empty flat again: the order finds no one to send away.
        Phone(2, 1);
        Assert.Equal(new[] { "Apartment has no roomers" }, Errors);
        Assert.Contains("phone.order_evict", Quests);
    }

    // ---------- tenants' life ----------

    /// <summary>Runs the game (ten times as fast, unless told not to) until the condition holds, in steps of a quarter second.</summary>
    void Until(System.Func<bool> done, int steps = 60, bool fast = true)
    {
        for (int i = 0; i < steps && !done(); i++) Run(fast ? Fast : "", "wait 0.25");
        Assert.True(done(), "still waiting at " + TimeManager.instance.DateTime);
    }

    /// <summary>Knocks at the door of a flat on the first floor and runs till its tenant has let the landlord in.</summary>
    void Knock(int flat, System.Collections.Generic.List<string> seen)
    {
        var tenant = flat == 1 ? Tenant("tenant_man") : Tenant("tenant_woman");
        Run("click Floors/ground1", "wait 5", $"click Building/flat_0{flat}/apartment_0{flat}/Door", "wait 0.5", "click " + Actions + "2");
        Until(() => { seen.Add(tenant.CurrentAction?.name); return Flat(flat).FullAccess; }, 80, false);
    }

    [Fact]
    public void ATenantGivesHerBookAwayCatchesTheLandlordPuttingACameraUpInHerFlatAndTakesABribe()
    {
        NewGame();
        var flat = Flat(2);
        var woman = Tenant("tenant_woman");
        Run("click SceneGui/hud/shop", "click SceneGui/shop/items/ShopCell(Clone)#1/buy", "click SceneGui/shop/Close");

        // A knock: she walks to the door and opens it, which lets the landlord in.
        var seen = new System.Collections.Generic.List<string>();
        Knock(2, seen);
        Assert.Contains("open_door", seen);
        Assert.True(flat.Access);

        // Asked for a gift, she calms down (mood and loyalty +10 from nothing) and her book leaves her shelf for the landlord.
        var at = Vector3.zero; // clicked again while he stands still, till he has walked up to her
        Until(() => { if (Player.instance.transform.position == at) Run("click Building/flat_02/tenant_woman"); at = Player.instance.transform.position; return GameObject.Find("SceneGui/dialogue/container"); }, 60, false);
        Assert.Contains("bubble_left/text: Here, take this old book.", Run("wait 1", "click " + Options + "2", "wait 1", "show SceneGui/dialogue"));
        Run("press Space", "wait 1");
        Until(() => { seen.Add(woman.CurrentAction?.name); return seen.Contains("calm_down") && woman.CurrentAction?.name != "calm_down"; });
        Assert.Equal((10f, 10f), (woman.Stats.Mood, woman.Stats.Loyalty));
        Assert.Empty(flat.GetProps().SelectMany(p => p.Inventory));
        Assert.Equal(1, Player.instance.inventory.Find("book")?.count);
        int money = Funds.instance.money;

        // With her at home the camera can't go up: the landlord has no business there any more, and she catches him.
        Run("click Building/flat_02/apartment_02/CameraSpot", "wait 0.5", "click " + Actions + "1");
        seen.Clear();
        Until(() => { seen.Add(woman.CurrentAction?.name); return GameObject.Find("SceneGui/dialogue/container/bubble_right"); });
        Assert.Contains("offence", seen);
        Assert.Equal("SceneGui/dialogue/container/bubble_right/text: What are you doing in my flat?!\n", Run("show SceneGui/dialogue"));
        Assert.False(flat.FullAccess);
        Assert.Same(flat, Player.instance.CurrentApartment);
        Assert.True(Player.instance.IsLocked);
        Assert.Equal((-1, 1), (flat.GetComponentInChildren<CameraDeviceController>().CurrentLevel(), Player.instance.inventory.Find("camera_lvl0")?.count));

        // The bribe: 50 paid, and she sees him out.
        Assert.Contains("option(Clone)/Text: Take this and forget you saw me.\n", Run("press Space", "wait 0.5", "show SceneGui/dialogue"));
        Assert.Contains("bubble_right/text: Fine. I saw nothing.\n", Run("click SceneGui/dialogue/container/options_left/option(Clone)#2", "wait 0.5", "show SceneGui/dialogue"));
        Assert.Equal(-50, Funds.instance.money - money);
        Run("press Space", "wait 0.5");
        // <<action angry>> once the talk is over; the landlord is led out and free to move again.
        Until(() => { seen.Add(woman.CurrentAction?.name); return !Player.instance.CurrentApartment && !Player.instance.IsLocked && seen.Contains("get_angry") && woman.CurrentAction?.name != "get_angry"; });
        Assert.False(flat.Access);
        Assert.Equal((5f, 5f), (woman.Stats.Mood, woman.Stats.Loyalty)); // -20 for a choleric, -5 for the others: she is phlegmatic
        NoErrors();
    }

    [Fact]
    public void ATenantWhoSeesAPosterGoesToLookAtItAndGrowsMorePatriotic()
    {
        NewGame();
        var man = Tenant("tenant_man");
        Run("click SceneGui/hud/shop", "click SceneGui/shop/items/ShopCell(Clone)#3/buy", "click SceneGui/shop/Close");
        Run("click PosterSlot", "wait 1", "click " + Actions + "1", "wait 8");
        // Let in, he sees it on the landing as he walks back in from his door.
        Knock(1, new System.Collections.Generic.List<string>());
        Until(() => man.CurrentAction?.name == "see_it", 80);
        Assert.Equal("wp_poster", man.Target.name);
        Until(() => man.CurrentAction?.name != "see_it");
        Assert.Equal((0f, 10f, 0f), (man.Stats.Mood, man.Stats.Patriotism, man.Stats.Loyalty));
        NoErrors();
    }

    [Fact]
    public void ATenantWhoSeesABodyGoesToItAndCries()
    {
        NewGame();
        var (man, woman) = (Tenant("tenant_man"), Tenant("tenant_woman"));
        Phone(); // the first call: the Ministry introduces itself
        Phone(2, 7); // about the tenants: poison flat 2
        // A neighbour in her flat, two steps from where she drinks it.
        man.GetComponent<UnityEngine.AI.NavMeshAgent>().Warp(woman.transform.position + new Vector3(2, 0, 0));
        Until(() => man.CurrentAction?.name == "cry");
        Assert.True(woman.Dead);
        Assert.Equal("near_tenant_woman", man.Target.name);
        NoErrors();
    }

    [Fact]
    public void ANeighbourWithNoFreeSpotByTheBodyCriesWhereHeStandsAndThePoliceAreStillCalled()
    {
        NewGame();
        var (man, woman, dealer, candidate) = (Tenant("tenant_man"), Tenant("tenant_woman"), Tenant("Fat_Dealer"), Tenant("candidate"));
        Phone(); // the first call: the Ministry introduces itself
        Phone(2, 7); // about the tenants: poison flat 2
        // The dealer, who has no flat of his own, shares hers; Ivan, a neighbour, stands beside her; Boris holds the one spot by her.
        Flat(2).AddNpc(dealer);
        man.GetComponent<UnityEngine.AI.NavMeshAgent>().Warp(woman.transform.position + new Vector3(2, 0, 0));
        dealer.GetComponent<UnityEngine.AI.NavMeshAgent>().Warp(woman.transform.position + new Vector3(-1, 0, 0));
        Run("wait 0.1");
        Assert.Same(Flat(2), dealer.CurrentApatment);
        Assert.Null(new NPCFindTarget { Family = true }.FindNpc(dealer)); // no flat of his, no family
        var spot = woman.GetComponentInChildren<WayPoint>();
        Until(() => { spot.Holder = candidate; return man.CurrentAction?.name == "cry"; });
        Assert.True(woman.Dead);
        Assert.Null(man.Target); // he cries where he stands
        Assert.Equal(1, Police.instance.GetCallsCount<PoliceRemoveBody>()); // her death's callback went on to call the police
        NoErrors();
    }
}
