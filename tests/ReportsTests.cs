// Reports, blackmail, characteristics, the police and the paramedic, through the host from a new game, as a player plays
// them: the Ministry's phone gives the evidence (an informer's tips) and the orders; the worktable's forms take the
// evidence dragged from the Book's dossier.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ReportsTests : Play
{
    const string Worktable = "Building/flat_00/apartment_00/worktable",
        Menu = "SceneGui/player_actions/ActionButton(Clone)",
        Index = "SceneGui/book/pages/dossier/back/index/apartments/DossierApartmentInfo(Clone)#",
        Dossier = "SceneGui/book/pages/dossier/back/npc_dossier/", Results = "SceneGui/book/pages/reports/content/list/ReportResultView(Clone)",
        Quests = "SceneGui/book/pages/quests/scroll/list/";

    static Npc Man => Tenant("tenant_man");
    static Npc Woman => Tenant("tenant_woman");
    static Npc Doctor => GameObject.Find("Paramedic").GetComponentInChildren<Npc>(true);
    static PoliceCar Ambulance => GameObject.Find("Ambulance").GetComponent<PoliceCar>();
    static SearchableProps Wardrobe => GameObject.Find("Building/flat_01/apartment_01/Props/wardrobe")?.GetComponent<SearchableProps>();

    /// <summary>A new game whose first call, the Ministry's, has been answered: the next calls reach its orders.</summary>
    void Start()
    {
        NewGame();
        Call();
    }

    /// <summary>Opens a worktable form and a flat's first tenant's dossier, drags in evidence, sets the fields (path value) and sends.</summary>
    string Send(string button, string form, int flat, string evidence, params string[] fields)
    {
        if (!GameObject.Find("SceneGui/worktable")) Run("click " + Worktable, "wait 0.5", "click " + Menu, "wait 4");
        var w = "SceneGui/" + form + "(Clone)";
        Run("click SceneGui/worktable/" + button, "wait 0.5");
        OpenDossier(flat);
        Run("drag " + Dossier + evidence + " " + w);
        foreach (var f in fields) Run("set " + w + "/" + f);
        var shown = Run("show " + w);
        Run("click " + w + "/Send", "wait 0.5");
        return shown;
    }

    // ---------- report ----------

    [Fact]
    public void AReportedBottleIsSearchedForTheTenantArrestedTheAwardPaidAndTheTutorialStepsOn()
    {
        Start();
        Call(3, 3); // the informer on flat 1: Ivan drinks (forbidden), keeps vodka (forbidden), reads (an interest)
        var money = Funds.instance.money;
        Run("click " + Worktable, "wait 0.5", "click " + Menu, "wait 4");
        Assert.Contains("SceneGui/worktable/step0: Open the report form.", Run("show SceneGui/worktable"));
        // The tutorial shows the next step as each is done (the steps Send takes, one by one).
        string Steps() => string.Join(" ", Run("show SceneGui/worktable").Split('\n').Where(l => l.StartsWith("SceneGui/worktable/step")).Select(l => l.Substring(19, 5)));
        Run("click SceneGui/worktable/Report", "wait 0.5");
        Assert.Equal("step1", Steps());
        OpenDossier(1);
        Assert.Equal("step2 step3", Steps());
        Run("drag " + Dossier + "forbidden/DossierForbiddenItemView(Clone)#2 SceneGui/report(Clone)");
        foreach (var f in new[] { "npc 1", "apartment 2", "directive 1", "date 1" }) Run("set SceneGui/report(Clone)/" + f);
        Assert.Equal("step3 step4", Steps());
        var form = Run("show SceneGui/report(Clone)");
        Run("click SceneGui/report(Clone)/Send", "wait 0.5");
        Assert.Contains("SceneGui/report(Clone)/title: Report No. 1", form);
        Assert.DoesNotContain("/drop:", form);
        var shown = Run("show SceneGui");
        Assert.Contains(Results + "/message/text: The report on Ivan Petrov is being checked.", shown);
        Assert.Contains("SceneGui/worktable/step5: The result will appear in the book.", shown);
        Assert.Equal("step5", Steps());
        Run("click SceneGui/worktable/Close");
        var man = Man;
        Fast(() => Police.instance.Car.transform.position.x == 30); // the police search the flat, find the vodka and take Ivan away
        Assert.False(man.gameObject.activeSelf);
        Assert.Equal("RecentNpcs", man.transform.parent.name);
        Assert.All(Police.instance.Cops, c => Assert.False(c.gameObject.activeSelf));
        Run("click SceneGui/hud/book", "wait 1", "click SceneGui/book/pages/reports/tab", "wait 0.5");
        shown = Run("show SceneGui/book");
        Assert.Contains(Results + "/report/verdict: Confirmed. Checked. ", shown);
        Assert.Contains(Results + "/report/money: Award: $200", shown);
        Assert.Contains(Quests + "inactive/QuestView(Clone)/header: Duty to the Ministry", shown);
        Assert.Equal(money + 200, Funds.instance.money);
        NoErrors();
    }

    [Fact]
    public void AReportOnTheWrongFlatIsRejectedWithAPenaltyAndAReportedDrinkingGetsTheTenantArrestedStraightAway()
    {
        Start();
        Call(3, 3);
        var money = Funds.instance.money;
        Send("Report", "report", 1, "forbidden/DossierForbiddenItemView(Clone)#1", "npc 1", "apartment 3", "directive 1", "date 1");
        Run("wait 0.5");
        var shown = Run("show " + Results);
        Assert.Contains("/report/verdict: Rejected. Checked. Wrong apartment.", shown);
        Assert.Contains("/report/money: Penalty: $100", shown);
        Assert.Equal(money - 100, Funds.instance.money);
        Assert.Contains(Quests + "active/QuestView(Clone)/header: Duty to the Ministry", Run("show " + Quests));
        Assert.All(Police.instance.Cops, c => Assert.False(c.gameObject.activeSelf));
        // The drinking goes back into the dossier, behind the vodka: reported again, rightly, Ivan is arrested without a search.
        Send("Report", "report", 1, "forbidden/DossierForbiddenItemView(Clone)#2", "npc 1", "apartment 2", "directive 1", "date 1");
        var man = Man;
        Fast(() => Police.instance.Car.transform.position.x == 30);
        Assert.False(man.gameObject.activeSelf);
        shown = Run("show " + Results + "#1");
        Assert.Contains("/report/title: Report No. 2", shown);
        Assert.Contains("/report/money: Award: $200", shown);
        Assert.Equal(money - 100 + 200, Funds.instance.money);
        NoErrors();
    }

    [Fact]
    public void ThePadAloneFillsAndSendsTheWorktablesReportBlackmailAndCharacteristic()
    {
        Start();
        Call(3, 3); // the informer on flat 1: Ivan drinks, keeps vodka, reads
        string[] Pad(params string[] moves) => moves.Select(m => m.StartsWith("wait") ? m : "pad " + m).ToArray();
        // A field: down to it from Send, Action1 opens its list, down to the option, Action1 picks it (Send is selected again).
        void Field(int down, int option) => Run(Pad(Enumerable.Repeat("DPadDown", down).Append("Action1").Concat(Enumerable.Repeat("DPadDown", option)).Append("Action1").ToArray()));
        // Evidence: right to the Book's first tab, along to the Dossiers tab, up to the entry, Action1 puts it in the form; left back to it.
        void Evidence(params string[] toEntry) => Run(Pad(new[] { "DPadRight", "DPadRight", "DPadRight", "DPadRight", "Action1", "wait 0.5" }.Concat(toEntry).Concat(new[] { "Action1", "wait 0.5", "DPadLeft" }).ToArray()));
        Run(Pad("LeftStickButton", "wait 0.1", "DPadLeft", "wait 0.1", "DPadLeft", "wait 0.1", "Action1", "wait 0.5", "Action1", "wait 4")); // sits at the worktable
        Run(Pad("Action1", "wait 0.5")); // Report
        Field(1, 1); Field(2, 2); Field(3, 1); Field(4, 1); // Ivan, flat 1, directive 1, its date
        Run(Pad("DPadRight", "DPadUp", "DPadUp", "DPadUp", "Action1", "wait 0.5", "DPadRight", "Action1", "wait 0.5", "DPadLeft")); // the Book on the dossiers: flat 3's button, Anna, Ivan; his vodka
        Run(Pad("Action1", "wait 0.5")); // Send
        Assert.Contains(Results + "/message/text: The report on Ivan Petrov is being checked.", Run("show " + Results));
        Run(Pad("DPadLeft", "DPadDown", "Action1", "wait 0.5")); // Blackmail
        Field(1, 1); Field(2, 1); Field(3, 1); Field(4, 1);
        Evidence("DPadUp", "DPadUp", "DPadUp"); // his reading, Back, his drinking
        Assert.Contains("SceneGui/blackmail(Clone)/place: Demand $100", Run("show SceneGui/blackmail(Clone)"));
        Run(Pad("Action1", "wait 0.5"));
        Assert.Equal(2, ReportChecker.instance.reportResults.Count());
        Run(Pad("DPadLeft", "DPadDown", "Action1", "wait 0.5")); // Characteristic
        Evidence("DPadUp"); // his reading
        Field(1, 1); Field(2, 1); Field(3, 1); Field(4, 1); // Ivan, flat 1, nobody, worker
        Run(Pad("DPadDown", "DPadDown", "DPadDown", "DPadDown", "DPadDown", "Action1", "Action3", "wait 0.5")); // male; Action3 sends
        Assert.Contains(Results + "/report/title: Characteristic No. 1", Run("show " + Results));
        NoErrors();
    }

    // ---------- blackmail ----------

    [Fact]
    public void ABlackmailOnADirectiveOrOnCompromatMakesTheTenantPayAndAWrongOneIsRefused()
    {
        Start();
        Call(3, 3);
        var fields = new[] { "npc 1", "apartment 1", "directive 1", "date 1" };
        var form = Send("Blackmail", "blackmail", 1, "forbidden/DossierForbiddenItemView(Clone)#1", fields); // drinking breaks directive 1
        Assert.Contains("SceneGui/blackmail(Clone)/place: Demand $100", form);
        Assert.Contains(Results + "/message/text: The blackmail of Ivan Petrov is under way.", Run("show " + Results));
        Assert.True(Man.apartment.m_Blackmail.activeSelf);
        var money = Money100;
        Fast(() => !ReportChecker.instance.reportResults.First().Pending);
        Assert.Contains(Results + "/message/text: Ivan Petrov paid.", Run("show " + Results));
        Assert.Equal(money + 1, Money100);
        Assert.Contains(Quests + "inactive/QuestView(Clone)/header: Duty to the Ministry", Run("show " + Quests));
        Send("Blackmail", "blackmail", 1, "forbidden/DossierForbiddenItemView(Clone)#1", fields); // vodka is compromat on him
        Fast(() => !ReportChecker.instance.reportResults.First().Pending);
        Assert.Contains(Results + "/message/text: Ivan Petrov paid.", Run("show " + Results + "#1"));
        Assert.Equal(money + 2, Money100);
        Call(3, 3); // the tip again: the vodka is back in the dossier
        Send("Blackmail", "blackmail", 1, "forbidden/DossierForbiddenItemView(Clone)#1", "npc 1", "apartment 2", "directive 1", "date 1");
        Fast(() => !ReportChecker.instance.reportResults.First().Pending);
        Assert.Contains(Results + "/message/text: Ivan Petrov refused to pay.", Run("show " + Results + "#1"));
        Assert.Equal(money + 2, Money100);
        Assert.False(Man.apartment.m_Blackmail.activeSelf);
        NoErrors();
    }

    // ---------- characteristics ----------

    [Fact]
    public void ACharacteristicIsAcceptedPaidAndItsInterestStampedAndAWrongJobIsRejectedWithAPenalty()
    {
        Start();
        Call(3, 3);
        Call(3, 4);
        var money = Funds.instance.money;
        var form = Send("Characteristic", "characteristics", 1, "interests/DossierInterestView(Clone)", "npc 1", "apartment 1", "family 1", "job 1", "sex/male true");
        Assert.Contains("SceneGui/characteristics(Clone)/award: 120", form);
        Assert.Contains("SceneGui/characteristics(Clone)/family/Label: Nobody", form);
        Run("wait 0.5");
        var shown = Run("show " + Results);
        Assert.Contains("/report/title: Characteristic No. 1", shown);
        Assert.Contains("/report/verdict: Accepted. Checked. ", shown);
        Assert.Contains("/report/money: Award: $120", shown);
        Assert.Equal(money + 120, Funds.instance.money);
        Assert.Contains(Quests + "inactive/QuestView(Clone)/header: Duty to the Ministry", Run("show " + Quests));
        // Its interest is stamped as used: it can't be dragged into another.
        Run("click SceneGui/worktable/Characteristic", "wait 0.5");
        OpenDossier(1);
        Assert.NotNull(GameObject.Find(Dossier + "interests/DossierInterestView(Clone)/stamp"));
        Run("drag " + Dossier + "interests/DossierInterestView(Clone) SceneGui/characteristics(Clone)");
        Assert.Contains("SceneGui/characteristics(Clone)/drop: Drag evidence here", Run("show SceneGui/characteristics(Clone)"));
        Run("click SceneGui/characteristics(Clone)/Close", "wait 0.5");
        // Anna is a teacher: called a worker, she is not accepted, her interest not stamped; rightly, she is.
        Send("Characteristic", "characteristics", 2, "interests/DossierInterestView(Clone)", "npc 2", "apartment 2", "family 1", "job 1", "sex/female true");
        Run("wait 0.5");
        shown = Run("show " + Results + "#1");
        Assert.Contains("/report/verdict: Rejected. Checked. Wrong job.", shown);
        Assert.Contains("/report/money: Penalty: $100", shown);
        Send("Characteristic", "characteristics", 2, "interests/DossierInterestView(Clone)", "npc 2", "apartment 2", "family 1", "job 2", "sex/female true");
        Run("wait 0.5");
        Assert.Contains("/report/verdict: Accepted. Checked. ", Run("show " + Results + "#1"));
        Assert.Equal(money + 120 - 100 + 120, Funds.instance.money);
        NoErrors();
    }

    // ---------- police ----------

    static bool CarGone(PoliceCar car) => car.transform.position.x == 30 && !car.m_Animator.gameObject.activeSelf;

    [Fact]
    public void TheArrestOrderTakesIvanAwayAndKicksAnnaWithTheCarComingAndGoing()
    {
        Start();
        var (man, woman, car) = (Man, Woman, Police.instance.Car);
        Call(1, 2);
        bool came = false, kicked = false, led = false;
        Fast(() =>
        {
            came |= car.m_Animator.gameObject.activeSelf && car.transform.position.x == -18;
            kicked |= woman.CurrentAction?.name == "npc_scolded";
            led |= man.CurrentAction?.name == "npc_to_car";
            return came && CarGone(car) && !man.gameObject.activeSelf;
        });
        Assert.True(kicked && led);
        Assert.Equal("RecentNpcs", man.transform.parent.name);
        Assert.Empty(man.apartment ? new[] { man } : new Npc[0]);
        Assert.True(woman.gameObject.activeSelf);
        Assert.Same(woman, Assert.Single(woman.apartment.roomers));
        Assert.All(Police.instance.Cops, c => Assert.False(c.gameObject.activeSelf));
        NoErrors();
    }

    [Fact]
    public void TheRaidSearchesTheFlatsArrestsIvanForHisVodkaAndTakesTheWardrobeAway()
    {
        Start();
        var (man, woman, wardrobe) = (Man, Woman, Wardrobe);
        Call(1, 1);
        bool searched = false, beaten = false;
        Fast(() =>
        {
            searched |= Police.instance.Cops.Any(c => c.CurrentAction?.name == "cop_search" && c.CurrentApatment == woman.apartment);
            beaten |= man.CurrentAction?.name == "npc_escort";
            return CarGone(Police.instance.Car) && !man.gameObject.activeSelf;
        });
        Assert.True(searched && beaten);
        Assert.False(wardrobe.gameObject.activeSelf);
        Assert.True(woman.gameObject.activeSelf);
        NoErrors();
    }

    [Fact]
    public void APoisonedTenantsBodyIsTakenAway()
    {
        Start();
        var woman = Woman;
        Call(2, 7);
        bool dead = false;
        Fast(() => (dead |= woman.Dead) && CarGone(Police.instance.Car));
        Assert.False(woman.gameObject.activeSelf);
        Assert.Equal("RecentNpcs", woman.transform.parent.name);
        Assert.True(Man.gameObject.activeSelf);
        NoErrors();
    }

    [Fact]
    public void AConfessionGetsThePlayerBeatenAndArrested()
    {
        Start();
        Call(5, 3);
        Fast(() => GameObject.Find("OverlappingWindows/Fired"));
        Assert.Contains("OverlappingWindows/Fired/Message: You have been arrested.", Run("show OverlappingWindows"));
        Assert.True(TimeManager.instance.paused);
        Assert.Equal("Scene: FinalComics\n", Run("click OverlappingWindows/Fired/Ok", "wait 5"));
        NoErrors();
    }

    [Fact]
    public void PendingCallsAreSavedAndRunAfterTheSaveIsLoaded()
    {
        Host.Boot(Home, null, true); // a development build, whose I+O+P saves
        Start();
        Call(2, 5); // the health inspection: the doctors' visits
        Call(1, 3); // Ivan's arrest
        Run("press I+O+P", "wait 1", "press Escape", "click OverlappingWindows/InGameMenu/Exit", "click OverlappingWindows/ExitConfirmation/Yes", "wait 5");
        Assert.Equal("MainMenu", Scene);
        Assert.Equal("Scene: Game\n", Run("click Menu/MainMenu/Continue", "wait 5"));
        var (man, woman) = (Man, Woman);
        bool tested = false;
        Fast(() => (tested |= woman.CurrentAction?.name == "blood_test_reply") && !man.gameObject.activeSelf && CarGone(Police.instance.Car));
        Assert.Equal("RecentNpcs", man.transform.parent.name);
        Fast(() => QuestManager.instance.GetComponentsInChildren<Quest>(true).First(q => q.stateName == "order_health").complete);
        NoErrors();
    }

    [Fact]
    public void ADevelopmentBuildsSelectionPanelShowsTheCopsAndTheDoctorsJobs()
    {
        Host.Boot(Home, null, true);
        Start();
        var (doctor, ambulance) = (Doctor, Ambulance);
        Call(2, 5); // the health inspection
        Fast(() => doctor.CurrentAction?.name == "medic_sanitation");
        Assert.Contains("selection/job: Doctor\n", Run("click Paramedic/doctor", "wait 0.1", "show SceneGui/debug/selection"));
        Fast(() => CarGone(ambulance));
        Call(1, 2); // the arrest order
        Fast(() => Police.instance.Cops[0].gameObject.activeInHierarchy);
        Assert.Contains("selection/job: Police\n", Run("click Police/cop_1", "wait 0.1", "show SceneGui/debug/selection"));
        NoErrors();
    }

    // ---------- paramedic ----------

    [Fact]
    public void TheHealthInspectionDisinfectsTheFlatsAndTestsEachTenantsBlood()
    {
        Start();
        var (man, woman, doctor, ambulance) = (Man, Woman, Doctor, Ambulance);
        Call(2, 5);
        Assert.Contains(Quests + "active/QuestView(Clone)/conditions/Condition(Clone)/text: Blood tests done: 0/2", Run("show " + Quests));
        var cleaned = new System.Collections.Generic.HashSet<string>();
        var tested = new System.Collections.Generic.HashSet<string>();
        Fast(() =>
        {
            if (doctor.CurrentAction?.name == "medic_sanitation" && doctor.CurrentApatment) cleaned.Add(doctor.CurrentApatment.name);
            foreach (var n in new[] { man, woman }) if (n.CurrentAction?.name == "blood_test_reply") tested.Add(n.Data.name);
            return CarGone(ambulance) && tested.Count == 2;
        });
        Assert.Equal(new[] { "apartment_01", "apartment_02" }, cleaned.OrderBy(a => a));
        var quests = Run("show " + Quests);
        Assert.Contains(Quests + "inactive/QuestView(Clone)/header: Health inspection", quests);
        Assert.Contains(Quests + "inactive/QuestView(Clone)/conditions/Condition(Clone)/text: Blood tests done: 2/2", quests);
        NoErrors();
    }

    [Fact]
    public void ASanitationCallOnlyDisinfectsTheRentedFlats()
    {
        Start();
        var (man, woman, doctor, ambulance) = (Man, Woman, Doctor, Ambulance);
        Call(2, 6);
        var cleaned = new System.Collections.Generic.HashSet<string>();
        bool tested = false;
        Fast(() =>
        {
            if (doctor.CurrentAction?.name == "medic_sanitation" && doctor.CurrentApatment) cleaned.Add(doctor.CurrentApatment.name);
            tested |= man.CurrentAction?.name == "blood_test_reply" || woman.CurrentAction?.name == "blood_test_reply";
            return cleaned.Count > 0 && CarGone(ambulance);
        });
        Assert.Equal(new[] { "apartment_01", "apartment_02" }, cleaned.OrderBy(a => a));
        Assert.False(tested);
        Assert.DoesNotContain("Health inspection", Run("show " + Quests));
        NoErrors();
    }

    /// <summary>Opens, in the Book, the dossier of a flat's first tenant.</summary>
    void OpenDossier(int flat)
    {
        Run("click SceneGui/book/pages/dossier/tab", "wait 0.5");
        if (GameObject.Find(Dossier + "Back")) Run("click " + Dossier + "Back", "wait 0.5");
        Run("click " + Index + (flat + 1) + "/npcs/DossierNpcInfo(Clone)", "wait 0.5");
    }

    /// <summary>Plays on, time sped up, until done (at most ten minutes of game time).</summary>
    void Fast(System.Func<bool> done)
    {
        Run("set SceneGui/hud/speed_up true");
        for (int i = 0; i < 600 && !done(); i++) Run("wait 0.1");
        Run("set SceneGui/hud/speed_up false");
        Assert.True(done(), "not done in ten minutes");
    }

    static int Money100 => Wardrobe.Inventory.Find("money_100")?.count ?? 0;

}
