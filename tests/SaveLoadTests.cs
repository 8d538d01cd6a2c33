// A savable quest's autosave and the saves window's load, Continue, and the files the game keeps.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SaveLoadTests : Play
{
    const string Menu = "click SceneGui/player_actions/ActionButton(Clone)#", Saves = "OverlappingWindows/Saves/";
    static string Folder => Path.Combine(Home, "Documents", "DefaultCompany", "Game", "Saves");
    static SaveLoadData[] Metas => Directory.GetFiles(Folder, "*.bin").Select(f => new SaveLoadData(f)).ToArray();
    static bool Marked => GameObject.Find("SaveLoad/AutoSave/Mark").GetComponent<Animator>().GetBool("play");
    static string Round(Vector3 v) => $"({v.x:F0},{v.y:F0})";
    static bool Loading => GameObject.Find("SaveLoad/LoadingScreen") != null;

    void ToMenu()
    {
        Run("click SceneGui/hud/menu", "click OverlappingWindows/InGameMenu/Exit", "click OverlappingWindows/ExitConfirmation/Yes", "wait 3");
        Assert.Equal("MainMenu", Scene);
    }

    /// <summary>What a save keeps, as the player sees it: money, clock, the player, the tenants, quests and directives.</summary>
    static string State() => string.Join("\n",
        $"money {Funds.instance.money} sp {Funds.instance.statePoints} day {TimeManager.instance.day} {TimeManager.instance.DateTime:HH:mm}",
        "player " + Round(Player.instance.transform.position) + " " + string.Join(",", Player.instance.inventory.sourceList.Select(i => i.name + i.count)),
        string.Join(",", Npc.GetAllNpcs().Where(n => n.Settler).OrderBy(n => n.name).Select(n => n.Data.name + (n.apartment ? n.apartment.name : "-") + Round(n.transform.position))),
        "quests " + string.Join(",", QuestManager.instance.activeQuests.Cast<Quest>().Select(q => q.fullStateName).OrderBy(s => s)),
        "directives " + string.Join(",", Directives.instance.publishedDirectives.Select(d => d.stateName + d.number)),
        "doors " + string.Join(",", Object.FindObjectsOfType<Door>().OrderBy(d => d.transform.parent.name).Select(d => d.IsOpened())),
        "bills " + BillChecker.instance.bills.Cast<BillChecker.Bill>().Count());

    [Fact]
    public void ASavableQuestsActivationWritesItsSaveWithEveryHandlerAndPlaysTheMark()
    {
        Run("wait 5");
        Assert.False(Marked);
        NewGame();
        Assert.True(Marked);
        var meta = Assert.Single(Metas); // one save, though the non-savable quests of the other lines activated too
        Assert.Equal(("2.5", "$25000", 0, ChaptersSettings.Chapters.Main), (meta.version, meta.name, meta.mode, meta.chapter));
        Assert.Equal(Path.ChangeExtension(meta.path, ".data"), meta.file);
        var data = File.ReadAllText(meta.file);
        foreach (var id in new[] { "end_game_controller", "quest_managerQuestManager", "quest_managerDirectives", "time_manager", "funds", "player", "npc_tenant_man", "apartment_01_door", "loudspeaker" })
            Assert.Contains("\"" + id + "\":", data);

        // The same quest saved again in the same mode writes over its save.
        ToMenu();
        NewGame();
        var again = Assert.Single(Metas);
        Assert.Equal(meta.path, again.path);
        Assert.True(again.dateTime > meta.dateTime);
        NoErrors();
    }

    [Fact]
    public void LoadingASaveBringsBackTheMoneyClockPlayerTenantsQuestsAndDirectivesAsSaved()
    {
        Host.Boot(Home, null, true); // a development build, whose I+O+P saves
        NewGame();
        Run("click Floors/ground1", "wait 5", "click Building/flat_01/apartment_01/Door", "wait 0.5", Menu + "2", "wait 8");
        Run("press C", "press I+O+P"); // the cheats hidden first: their I would give every item
        var saved = State();
        Run("wait 1");
        // The intro ends in a talk: money, a camera and the next quest, which saves under its own name.
        Run("click Building/flat_01/disgasting", "wait 4", "press Space", "wait 1", "press Space", "wait 1", "press Space", "wait 3");
        Assert.NotEqual(saved, State());

        var list = Run("click SceneGui/hud/menu", "click OverlappingWindows/InGameMenu/Load", "show " + Saves + "List0");
        Assert.Contains("List0/LoadButtonTemplate(Clone)/Name: Eyes everywhere\nOverlappingWindows/Saves/List0/LoadButtonTemplate(Clone)/Name: A new home\n", list);
        Run("click " + Saves + "List0/LoadButtonTemplate(Clone)#2");
        while (Loading) Run("wait 0.03");
        Assert.Equal("Game", Scene);
        Assert.Equal(saved, State());
        NoErrors();
    }

    [Fact]
    public void TheMailboxLetterAndItsNewMailMarkAreTheSameAfterALoad()
    {
        const string Page = "Mailbox/mailbox_window/page0/content/";
        Host.Boot(Home, null, true);
        NewGame(); // the news came once, at the start
        SaveAndLoad();
        Assert.True(MailboxController.instance.NewMailIndicator.activeSelf);
        var face = Run("click Mailbox", "wait 1", Menu + "1", "wait 5", "show " + Page);
        Assert.Contains(Page + "face/text: Landlord, read your mail every day. The Ministry writes to you.\n" + Page + "face/title: Letter from the Ministry\n", face);
        Assert.Contains(Page + "back/title: Rules of the house\n", Run("click Mailbox/mailbox_window/page0", "wait 1", "show " + Page));
        NoErrors();
    }

    [Fact]
    public void TheSavesWindowHasATabPerDifficultyAndContinueLoadsTheNewest()
    {
        NewGame();
        ToMenu();
        var tabs = Run("click Menu/MainMenu/Load", "show Menu/Saves");
        Assert.Contains("Menu/Saves/List0/LoadButtonTemplate(Clone)/Mode: Normal\n", tabs);
        Assert.False(Host.Find("Menu/Saves/Tab1").GetComponent<UnityEngine.UI.Button>().enabled); // no easy saves
        Run("click Menu/Saves/Close", "click Menu/MainMenu/NewGameEasy", "wait 1", "hold Space 4", "wait 3");
        ToMenu();
        Run("click Menu/MainMenu/Load", "click Menu/Saves/Tab1");
        Assert.Equal("Menu/Saves/List1/LoadButtonTemplate(Clone)/Mode: Easy\n", Run("show Menu/Saves/List1").Split('\n').First(l => l.Contains("Mode")) + "\n");
        Assert.DoesNotContain("List0", Run("show Menu/Saves"));
        Run("click Menu/Saves/Close");

        BalanceSingleton<GameSettings>.instance.CURRENT_MODE = 0;
        Assert.Equal("Scene: Game\n", Run("click Menu/MainMenu/Continue", "wait 5"));
        Assert.Equal(1, BalanceSingleton<GameSettings>.instance.CURRENT_MODE);
        NoErrors();
    }

    [Fact]
    public void TheSavesDifficultyLabelFollowsTheLanguage()
    {
        NewGame();
        ToMenu();
        Assert.Contains("Menu/Saves/List0/LoadButtonTemplate(Clone)/Mode: Normal\n", Run("click Menu/MainMenu/Load", "show Menu/Saves"));
        Assert.Contains("Menu/Saves/List0/LoadButtonTemplate(Clone)/Mode: Обычная\n", Run("set Menu/MainMenu/Language 1", "show Menu/Saves"));
    }

    [Fact]
    public void StrayOldFilesMoveAwayBadSavesAreLeftOutAndASaveWithoutDataLeavesTheMenuAsItWas()
    {
        NewGame();
        ToMenu();
        var meta = Assert.Single(Metas);
        File.WriteAllText(Path.Combine(Folder, "old.save"), "");
        File.WriteAllText(Path.Combine(Folder, "old.jpg"), "");
        File.WriteAllText(Path.Combine(Folder, "broken.bin"), "not a save");
        // A copy from a version the game does not know ("1.9").
        File.WriteAllText(Path.Combine(Folder, "unknown.bin"), File.ReadAllText(meta.path, System.Text.Encoding.Latin1).Replace("\u00032.5", "\u00031.9"), System.Text.Encoding.Latin1);
        Host.Boot(Home);
        Run("wait 5");
        Assert.Single(Run("click Menu/MainMenu/Load", "show Menu/Saves/List0").Split('\n'), l => l.EndsWith("/Name: A new home"));
        Run("click Menu/Saves/Close");
        Assert.Equal(new[] { "old.jpg", "old.save" }, Directory.GetFiles(Path.Combine(Home, "Documents", "DefaultCompany", "Game", "OldSaves")).Select(Path.GetFileName).OrderBy(f => f));
        Assert.False(File.Exists(Path.Combine(Folder, "old.save")));
        Assert.Contains(Errors, e => e.StartsWith("Save file error occured: ") && e.Contains("broken.bin"));
        File.Delete(Path.Combine(Folder, "broken.bin")); // each listing of the saves would log it again
        Debug.Messages.Clear();

        // The newest save has lost its data: Continue loads nothing and the menu stays as it was.
        File.Delete(meta.file);
        var volume = Volume();
        Run("click Menu/MainMenu/Continue", "wait 2");
        Assert.Equal("MainMenu", Scene);
        Assert.False(Loading);
        Assert.Equal(volume, Volume());
        NoErrors();
    }

    [Fact]
    public void ADifficultysTabTurnsBackOnOnceItHasASaveAndTheSaveVersionReadsInAnyLocale()
    {
        Host.Boot(Home, null, true); // a development build, whose I+O+P saves
        NewGame();
        foreach (var f in Directory.GetFiles(Folder)) File.Delete(f); // the player clears the saves folder
        Run("click SceneGui/hud/menu", "click OverlappingWindows/InGameMenu/Load");
        var tab = Host.Find(Saves + "Tab0").GetComponent<UnityEngine.UI.Button>();
        var color = tab.GetComponentInChildren<UnityEngine.UI.Text>().color;
        Assert.False(tab.enabled); // no normal saves
        Run("click " + Saves + "Close", "click OverlappingWindows/InGameMenu/Continue", "press I+O+P", "wait 1", "click SceneGui/hud/menu", "click OverlappingWindows/InGameMenu/Load");
        Assert.True(tab.enabled);
        Assert.NotEqual(color, tab.GetComponentInChildren<UnityEngine.UI.Text>().color);
        Assert.NotEqual(Host.Find("OverlappingWindows/Saves").GetComponent<SavesWindow>().DisabledButtonSprite, tab.GetComponent<UnityEngine.UI.Image>().overrideSprite);

        // With a decimal comma the save version still compares (the police's calls and the dossiers' finds are saved by it).
        OnLocale("fr-FR", () => Assert.True(SaveLoadData.CheckSavesVersion("2.3")));
        NoErrors();
    }

    [Fact]
    public void ThePlayerEndsWithItsInputAfterItsSaveIsWritten()
    {
        var input = Path.Combine(Home, "input.txt");
        File.WriteAllLines(input, new[] { "wait 5", "click Menu/MainMenu/NewGame", "wait 1", "hold Space 4", "wait 3" });
        using var p = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("dotnet") { ArgumentList = { Path.Combine(System.AppContext.BaseDirectory, "Host.dll"), input, Home }, RedirectStandardOutput = true });
        p.BeginOutputReadLine();
        var ended = p.WaitForExit(120000);
        if (!ended) p.Kill();
        Assert.True(ended); // the save thread, idle, holds no exit
        Assert.Single(Metas);
    }

    static float Volume() { Resources.Load<UnityEngine.Audio.AudioMixer>("MusicMixer").GetFloat("Volume", out var v); return v; }
}
