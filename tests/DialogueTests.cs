// Talking to the tenants through their Yarn scripts, and the endings, played from a new game.
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Yarn.Unity;

public class DialogueTests : Play
{
    const string Menu = "click SceneGui/player_actions/ActionButton(Clone)#", Option = "click SceneGui/dialogue/container/options_right/option(Clone)#";
    static Quest Quest(string name) => QuestManager.instance.GetComponentsInChildren<Quest>(true).First(q => q.stateName == name);
    static Animator Comics => GameObject.Find("EndGameSequence").GetComponent<Animator>();
    static readonly string[] Flags = { "Death", "Arrest", "NoMansSky", "Explosion", "Blackmail", "Contract", "EscapeMoney", "EscapeNoMoney", "Euthanasia" };

    /// <summary>Pans the camera with the keys till it faces the thing.</summary>
    void Look(Transform t)
    {
        var cam = Camera.main.transform;
        for (int i = 0; i < 60; i++)
        {
            float dx = t.position.x - cam.position.x, dy = t.position.y + 1 - cam.position.y;
            if (Mathf.Abs(dx) < 1 && Mathf.Abs(dy) < 1) break;
            Run("hold " + (Mathf.Abs(dx) >= 1 ? (dx > 0 ? "D" : "A") : (dy > 0 ? "W" : "S")) + " 0.1", "wait 0.2");
        }
    }

    /// <summary>Whether a click on it reaches it, not a thing in front.</summary>
    static bool InSight(Transform t) =>
        Physics.Raycast(Camera.main.ScreenPointToRay(UnityEngine.EventSystems.PointerInput.ScreenPoint(t.gameObject)), out var hit, Mathf.Infinity, Player.instance.Mask.value) && hit.transform == t;

    /// <summary>The lines shown after each press of Space, the first when the talk begins.</summary>
    string[] Lines(string talkTo, int presses)
    {
        Run("click " + talkTo);
        Until(() => GameObject.Find("SceneGui/dialogue/container"));
        Run("wait 1");
        return Enumerable.Range(0, presses).Select(i => (i == 0 ? "" : Run("press Space", "wait 1")) + Run("show SceneGui/dialogue")).ToArray();
    }

    // ---------- dialogue ----------

    [Fact]
    public void TalkingToATenantShowsTheLinesBySpeakerRunsTheChosenOptionAndItsCommands()
    {
        NewGame();
        Knock(1);
        var man = Tenant("tenant_man");
        var said = Lines("Building/flat_01/disgasting", 3);
        Assert.True(Player.instance.IsLocked && TimeManager.instance.paused);
        Assert.Equal("SceneGui/dialogue/container/bubble_left/text: You must be the new landlord. Welcome to the building!\n", said[0]);
        Assert.Equal("SceneGui/dialogue/container/bubble_right/text: Thank you. I hope we will get along.\n", said[1]);
        Assert.False(Quest("intro").complete);
        Run("press Space", "wait 1"); // <<quest intro_done>>
        Assert.True(Quest("intro").complete);
        Assert.Equal("tenant_man", man.DialogId);
        Assert.DoesNotContain("SceneGui/dialogue/container", Run("show SceneGui"));
        Assert.False(Player.instance.IsLocked || TimeManager.instance.paused);

        // His own talk: a menu of questions; the one on his evenings tells of his drinking, into his dossier.
        said = Lines("Building/flat_01/disgasting", 2);
        Assert.Equal("SceneGui/dialogue/container/bubble_left/text: Good day, landlord.\n", said[0]);
        Assert.Equal("SceneGui/dialogue/container/options_right/option(Clone)/Text: How do you spend your evenings?\n" +
            "SceneGui/dialogue/container/options_right/option(Clone)/Text: I need to check the pipes in your flat.\n" +
            "SceneGui/dialogue/container/options_right/option(Clone)/Text: Goodbye.\n" +
            "SceneGui/dialogue/container/options_right/option(Clone)/Text: I know about the bottle in your wardrobe.\n", said[1]);
        Assert.Equal("SceneGui/dialogue/container/bubble_left/text: Oh, a little glass before bed, nothing more.\n", Run(Option + "1", "wait 1", "show SceneGui/dialogue"));
        Assert.Equal("SceneGui/dialogue/container/bubble_right/text: Have a nice day.\n", Run("press Space", "wait 1", "show SceneGui/dialogue"));
        Assert.True(Dossier.instance.GetDossier(man).HasAction("drink")); // <<addinfo drink>>
        Run("press Space", "wait 1");
        Assert.False(Player.instance.IsLocked);
        NoErrors();
    }

    [Fact]
    public void ThePadGoesOnPastALineAndPicksAnOptionDownTheMenu()
    {
        NewGame();
        Call(); // the first call only answers
        Run("click Building/flat_00/PlayerStuff/phone", "wait 0.5", Menu + "1", "wait 4", "pad Action1", "wait 1"); // past the greeting
        Run("pad DPadDown", "pad DPadDown", "pad Action1", "wait 1"); // the third: the evidence
        Assert.Contains("options_right/option(Clone)/Text: I will plant evidence in flat 1.", Run("show SceneGui/dialogue"));
        NoErrors();
    }

    [Fact]
    public void ALineAndTheOptionsSlideInWithinTheirTextSpeed()
    {
        NewGame();
        Call(); // the first call only answers
        var ui = UnityEngine.Object.FindObjectOfType<Yarn.Unity.Example.ExampleDialogueUI>();
        ui.textSpeed = 0.25f;
        var options = (RectTransform)ui.ButtonRight.transform.parent;
        var rest = options.anchoredPosition3D;
        Run("click Building/flat_00/PlayerStuff/phone", "wait 0.5", Menu + "1");
        Until(() => GameObject.Find("SceneGui/dialogue/container"));
        Run("wait 1.5", "press Space", "wait 1.5"); // past the greeting once it has slid up
        Assert.Contains("options_right/option(Clone)/Text: About the evidence...", Run("show SceneGui/dialogue"));
        Assert.Equal(rest, options.anchoredPosition3D);
        NoErrors();
    }

    [Fact]
    public void AGotoStartsTheTalkAgainAtItsNode()
    {
        NewGame();
        Knock(1);
        Lines("Building/flat_01/disgasting", 3);
        Run("press Space", "wait 1");
        Lines("Building/flat_01/disgasting", 2);
        Assert.Contains("bubble_left/text: Go ahead, check whatever you like.", Run(Option + "2", "wait 1", "show SceneGui/dialogue"));
        // <<goto tenant_man>>: his greeting and questions again, in the same talk.
        Assert.Contains("bubble_left/text: Good day, landlord.", Run("press Space", "wait 1", "show SceneGui/dialogue"));
        Assert.Contains("option(Clone)/Text: Goodbye.", Run("press Space", "wait 1", "show SceneGui/dialogue"));
        Assert.True(Player.instance.IsLocked);
        Assert.Contains("bubble_right/text: Have a nice day.", Run(Option + "3", "wait 1", "show SceneGui/dialogue"));
        Run("press Space", "wait 1");
        Assert.DoesNotContain("SceneGui/dialogue/container", Run("show SceneGui"));
        Assert.False(Player.instance.IsLocked || TimeManager.instance.paused);
        NoErrors();
    }

    [Fact]
    public void TheWelcomeQuestWantsTheBookGivenInTheTalkAndEndsOnlyWithTheTalk()
    {
        NewGame();
        Run("click SceneGui/hud/speed_up", "click SceneGui/hud/book", "wait 1", "click SceneGui/book/pages/dossier/tab");
        const string Flat3 = "click SceneGui/book/pages/dossier/back/index/apartments/DossierApartmentInfo(Clone)#4/long/action";
        Run(Flat3, "wait 2.5", Flat3, "wait 0.5", "click SceneGui/rent/Rent", "click SceneGui/hud/book", "set SceneGui/hud/speed_up false");
        var candidate = Tenant("candidate");
        var flat = GameObject.Find("Building/flat_03/apartment_03").GetComponent<Apartment>();
        Until(() => candidate.CurrentApatment == flat, 60); // home from the bus stop
        Knock(3, 2);
        Look(candidate.transform); // up to the second floor
        Until(() => InSight(candidate.transform), 60); // not behind his door or furniture
        var said = Lines("Building/flat_03/candidate", 3);
        Assert.Contains("/text: Welcome. The Ministry sends you this book.", said[1]);
        Assert.Contains("/text: How thoughtful of them.", said[2]);
        Assert.Null(Player.instance.inventory.Find("book")); // <<give_item book>>
        Assert.False(Quest("welcome").complete); // the talk has not ended yet
        Run("press Space", "wait 1");
        Assert.True(Quest("welcome").complete);
        Assert.Equal("candidate", candidate.DialogId);
        NoErrors();
    }

    [Fact]
    public void SlipsInAScriptAreLoggedAndAnUnknownNodeEndsTheTalk()
    {
        NewGame();
        DialogueRunner.instance.AddScript(new TextAsset("title: slips\n---\n<<npc>>\n$25200\n<<dance wildly>>\n<<money lots>>\n<<get_item unicorn>>\n<<goto nowhere>>\n==="));
        Tenant("phone").DialogId = "slips";
        Run("click Building/flat_00/PlayerStuff/phone", "wait 0.5", Menu + "1", "wait 4");
        Assert.Contains("text: Good day, landlord.", Run("show SceneGui/dialogue"));
        Run("press Space", "wait 1");
        Assert.Equal(new[] { "bad money value: lots", "get_item: item unicorn not found", "No node named nowhere" }, Errors);
        Assert.Equal(1000, Funds.instance.money);
        Assert.DoesNotContain("SceneGui/dialogue/container", Run("show SceneGui"));
        Assert.False(Player.instance.IsLocked || TimeManager.instance.paused);
    }

    // ---------- endings ----------

    [Fact]
    public void FleeingAbroadFadesOutIntoTheComicsOfTheNoMansSkyEndingThenTheMenu()
    {
        NewGame();
        Run("click Building/flat_00/PlayerStuff/phone", "wait 0.5", Menu + "1", "wait 4", "press Space", "wait 1", "press Space", "wait 1");
        Call(5, 2); // the future: flee the country
        Assert.Equal("Game", Scene); // the fade first
        Assert.Equal("Scene: FinalComics\n", Run("wait 3"));
        var a = Comics;
        Assert.Equal("NoMansSky", string.Join(" ", Flags.Where(a.GetBool)));
        Assert.Equal((0, 0, 1f), (a.GetInteger("Family"), a.GetInteger("Career"), Time.timeScale)); // nothing scored: each ending's first value
        Assert.Equal("Scene: MainMenu\n", Run("wait 12"));
        NoErrors();
    }

    [Fact]
    public void ATenantThreatenedInTalkKillsTheLandlordWhichEndsInTheDeathComics()
    {
        NewGame();
        Knock(1);
        Lines("Building/flat_01/disgasting", 3);
        Run("press Space", "wait 1");
        Lines("Building/flat_01/disgasting", 2);
        Assert.Contains("text: You know too much, landlord.", Run(Option + "4", "wait 1", "show SceneGui/dialogue"));
        Run("press Space", "wait 1");
        Until(() => Scene == "FinalComics", 20);
        Assert.Equal("Death", string.Join(" ", Flags.Where(Comics.GetBool)));
        NoErrors();
    }

    [Fact]
    public void TheContractIsSignedUnderArrestAndEndsInItsDlcComics()
    {
        NewGame();
        Run("click Building/flat_00/PlayerStuff/phone", "wait 0.5", Menu + "1", "wait 4", "press Space", "wait 1", "press Space", "wait 1");
        Call(5, 5);
        Run("set SceneGui/hud/speed_up true");
        Until(() => Scene == "FinalComics", 60);
        var a = Comics;
        Assert.Equal("Contract", string.Join(" ", Flags.Where(a.GetBool)));
        NoErrors();
    }

    [Fact]
    public void AnUnpaidFamilyDebtKillsTheSonInACutsceneAndScoresTheFamilyEndingThroughASave()
    {
        Host.Boot(Home, null, true); // a development build, whose I+O+P saves
        NewGame();
        Run("click Building/flat_00/PlayerStuff/phone", "wait 0.5", Menu + "1", "wait 4", "press Space", "wait 1", "press Space", "wait 1");
        Call(4, 1); // the family: the debt of 1500
        var end = EndGameController.instance;
        Run("set SceneGui/hud/speed_up true");
        Until(() => end.FamilyDeathCutscene.gameObject.activeSelf, 60);
        Assert.Equal(1, end.FamilyDeathAnimator.GetInteger("Member")); // the son
        Assert.True(TimeManager.instance.paused);
        Assert.Equal(1f, Camera.main.farClipPlane);
        var clock = TimeManager.instance.DateTime;
        Run("wait 4");
        Assert.Equal(clock, TimeManager.instance.DateTime);
        Run("wait 2"); // the cutscene's end
        Assert.False(end.FamilyDeathCutscene.gameObject.activeSelf || end.FamilyDeathAnimator.gameObject.activeSelf || TimeManager.instance.paused);
        Assert.NotEqual(1f, Camera.main.farClipPlane);
        Run("press I+O+P", "wait 1");
        NoErrors();

        Host.Boot(Home); // played again another day
        Run("wait 5", "click Menu/MainMenu/Continue", "wait 5", "wait 10");
        Call(5, 2);
        Run("wait 3");
        Assert.Equal((1, 0), (Comics.GetInteger("Family"), Comics.GetInteger("Career"))); // the son's death outscored the paid debt
        NoErrors();
    }
}
