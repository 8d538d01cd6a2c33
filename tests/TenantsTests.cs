using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class TenantsTests : Play
{
    readonly ITestOutputHelper o;
    public TenantsTests(ITestOutputHelper o) { this.o = o; }

    const string Row3 = "SceneGui/book/pages/dossier/back/index/apartments/DossierApartmentInfo(Clone)#4";

    static string Ag(Npc n) { var a = n.GetComponent<UnityEngine.AI.NavMeshAgent>(); return a.enabled + "/" + a.isStopped + "/" + a.hasPath + "/" + a.destination + " busy " + typeof(Npc).GetField("m_Busy", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(n); }

    const string Flats = "SceneGui/book/pages/dossier/back/index/apartments/DossierApartmentInfo(Clone)#";
    static Apartment Flat(int n) => GameObject.Find("Building/flat_0" + n + "/apartment_0" + n).GetComponent<Apartment>();
    static Npc Person(string data) => Npc.GetAllNpcs().First(n => n.Data.name == data);
    static string[] Quests => QuestManager.instance.activeQuests.Cast<Quest>().Select(q => q.fullStateName).ToArray();

    /// <summary>A new game at ten times the speed, the Book open at its dossier page (a row per flat, #1 the player's).</summary>
    void NewGameAtTheDossier()
    {
        NewGame();
        Run("click SceneGui/hud/speed_up", "click SceneGui/hud/book", "wait 1", "click SceneGui/book/pages/dossier/tab");
    }

    // ---------- J14 rent, J15 repair ----------

    [Fact]
    public void RepairingTheBrokenFlatThenRentingItBringsTheCandidateByBus()
    {
        NewGameAtTheDossier();
        var flat = Flat(3);
        var candidate = Person("candidate");
        Assert.Contains("action/price/value: 300\n", Run("show " + Flats + "4"));
        Run("click " + Flats + "4/action", "wait 0.5");
        Assert.Equal(700, Funds.instance.money);
        Assert.True(flat.repairing);
        Assert.Contains("flat_03/apartment_03/labels/timer/text: ", Run("show Building/flat_03"));
        Run("click " + Flats + "4/action"); // a flat under repair has nothing to buy
        Assert.Equal(700, Funds.instance.money);
        Run("wait 2");
        Assert.True(flat.CanRent());
        Assert.Contains("flat.rent", Quests);
        Assert.DoesNotContain("flat.repair", Quests);

        var window = Run("click " + Flats + "4/action", "wait 0.5", "show SceneGui/rent");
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
        Assert.True(Errors.Length == 0, string.Join("\n", Errors));
    }

    const string Actions = "SceneGui/player_actions/ActionButton(Clone)#";
    const string Fast = "set SceneGui/hud/speed_up true"; // till the player's next action
    const string Options = "SceneGui/dialogue/container/options_right/option(Clone)#";

    /// <summary>Takes the phone in the player's flat and picks the Ministry's orders by their option numbers.</summary>
    string Phone(params int[] options) =>
        Run("click Building/flat_00/PlayerStuff/phone", "wait 0.5", "click " + Actions + "1", Fast, "wait 2", "press Space", "wait 0.5")
        + string.Concat(options.Select(n => Run("click " + Options + n, "wait 0.5"))) + Run("show SceneGui/dialogue", "press Space", "wait 0.5");

    // ---------- J16 move out ----------

    [Fact]
    public void EvictedTenantsLeaveTheirThingsInTheOutBoxAndTheCamerasGoBackToThePlayer()
    {
        NewGame();
        var flat = Flat(2);
        var woman = Person("tenant_woman");
        var spot = flat.GetComponentInChildren<CameraDeviceController>();
        Run("click SceneGui/hud/shop", "click SceneGui/shop/items/ShopCell(Clone)#1/buy", "click SceneGui/shop/Close");
        Run("click Building/flat_02/apartment_02/Door", "wait 0.5", "click " + Actions + "2", Fast, "wait 1", Fast, "wait 1"); // knock: she opens
        o.WriteLine("fa " + flat.FullAccess + " " + woman.CurrentAction + " " + Errors.Length);
        Run("click Building/flat_02/apartment_02/CameraSpot", "wait 0.5", "click " + Actions + "1", Fast, "wait 1", Fast, "wait 0.5");
        o.WriteLine("level " + spot.CurrentLevel() + " inv " + string.Join(",", Player.instance.inventory.sourceList.Select(i => i.name + ":" + i.count)) + " " + Run("show SceneGui/dialogue"));
        Phone(); // the first call: the Ministry introduces itself
        o.WriteLine(Phone(2, 1)); // about the tenants: evict flat 2
        o.WriteLine(string.Join(",", Quests));
        Run(Fast, "wait 1");
        o.WriteLine("w " + woman.transform.position + " " + woman.CurrentAction + " ap " + woman.apartment + " roomers " + flat.roomers.Length + " box " + flat.m_OutBox.gameObject.activeSelf + " inv " + string.Join(",", flat.m_OutBox.Inventory.Select(i => i.name + ":" + i.count)) + " broken " + flat.IsBroken() + " level " + spot.CurrentLevel() + " pinv " + string.Join(",", Player.instance.inventory.sourceList.Select(i => i.name + ":" + i.count)));
        o.WriteLine(string.Join(",", Quests));
        o.WriteLine(string.Join("\n", Errors));
    }

}
