// Jobs J18–J21: the dossier, the player and the context menu, props, the inventory — played from a new game.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class SpyingTests : Play
{
    const string Menu = "click SceneGui/player_actions/ActionButton(Clone)#"; // + n: the context menu's n-th button
    const string Door1 = "Building/flat_01/apartment_01/Door", Flat1Props = "Building/flat_01/apartment_01/Props/";
    const string Props = "SceneGui/props_inventory/", Option = "click SceneGui/dialogue/container/options_right/option(Clone)#";
    static Npc Tenant(string name) => UnityEngine.Object.FindObjectsOfType<Npc>().First(n => n.Data.name == name);
    static Npc Man => Tenant("tenant_man");
    static Apartment Flat(int n) => GameObject.Find($"Building/flat_0{n}/apartment_0{n}").GetComponent<Apartment>();
    static NpcDossier Dossier(Npc npc) => global::Dossier.instance.GetDossier(npc);
    static Quest Quest(string name) => QuestManager.instance.GetComponentsInChildren<Quest>(true).First(q => q.fullStateName == name);
    static int Count(string item) => Player.instance.inventory.Find(item)?.count ?? 0;
    static bool Active(string path) => GameObject.Find(path) != null;
    static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;

    /// <summary>The context menu as the player sees it: each button's icon, "(x)" when it can't be pressed.</summary>
    static string MenuIcons() => string.Join(" ", PlayerActionsUI.instance.GetComponentsInChildren<UnityEngine.UI.Button>()
        .Select(b => b.transform.Find("image").GetComponent<UnityEngine.UI.Image>().overrideSprite.name + (b.interactable ? "" : "(x)")));

    /// <summary>Runs the game until the condition holds (at most the given seconds).</summary>
    void Until(Func<bool> done, float seconds = 30)
    {
        for (float t = 0; t < seconds && !done(); t += 0.25f) Run("wait 0.25");
        Assert.True(done(), "still waiting at " + TimeManager.instance.DateTime + "\n" + string.Join("\n", Run("show").Split('\n').Where(l => !l.Contains("/quests/") && !l.Contains("/tab/"))));
    }

    /// <summary>Knocks at a flat's door: the tenant opens it and lets the landlord in.</summary>
    void Knock(int flat)
    {
        Run("click Floors/ground1", "wait 5", $"click Building/flat_0{flat}/apartment_0{flat}/Door", "wait 0.5", Menu + "2");
        Until(() => Flat(flat).FullAccess);
    }

    /// <summary>Speeds the clock up to the evening, when the tenant of flat 1 goes out.</summary>
    void EveningOut()
    {
        Run("click Floors/ground1", "wait 5", "click SceneGui/hud/speed_up");
        Until(() => Man.CurrentAction?.name == "go_out" && Flat(1).GetBoundedNpcs().Count == 0);
    }

    static string SaveFile => System.IO.Directory.GetFiles(System.IO.Path.Combine(Home, "Documents", "DefaultCompany", "Game", "Saves"), "*.data").Single();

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
    void Evenings() => Run("click Building/flat_01/tenant_man", "wait 4", "press Space", "wait 1", Option + "1", "wait 1", "press Space", "wait 1", "press Space", "wait 1");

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
        Run("click Building/flat_01/tenant_man", "wait 4", "press Space", "wait 1", "press Space", "wait 1", "press Space", "wait 1");
        Evenings();
        Assert.True(Dossier(Man).HasAction("drink"));
        Assert.Equal(sp + (action == "drink" ? 10 : 20), Funds.instance.statePoints);
        Evenings();
        Assert.Equal(sp + (action == "drink" ? 10 : 20), Funds.instance.statePoints);
        Assert.True(Errors.Length == 0, string.Join("\n", Errors));
    }

}
