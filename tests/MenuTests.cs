using System.IO;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

public class MenuTests : Play
{
    public MenuTests() => Run("wait 5");

    static float Volume(string mixer) { Resources.Load<AudioMixer>(mixer).GetFloat("Volume", out var v); return v; }

    [Fact]
    public void NewGamePerDifficultyPlaysTheCutsceneThenLoadsTheGame()
    {
        Run("click Menu/MainMenu/NewGameEasy");
        Assert.NotNull(GameObject.Find("SaveLoad/LoadingScreen"));
        Assert.Equal("Scene: Cutscene\n", Run("wait 1"));
        Assert.Null(GameObject.Find("SaveLoad/LoadingScreen"));
        Assert.Equal(1, BalanceSingleton<GameSettings>.instance.CURRENT_MODE);
        Assert.Equal("Scene: Game\n", Run("wait 31"));
    }

    [Fact]
    public void ThePadAloneMovesDownTheMenuAndStartsANewGame()
    {
        Run("pad DPadDown"); // the first press makes the pad the input
        Run("pad DPadDown");
        Assert.Equal("Scene: Cutscene\n", Run("pad Action1", "wait 1"));
        Assert.Equal(1, BalanceSingleton<GameSettings>.instance.CURRENT_MODE); // New game (easy), below New game
        Assert.Equal("Scene: Game\n", Run("pad Action1 1", "wait 4", "pad Action1 0", "wait 2")); // held, a pad's button skips the cutscene
    }

    [Fact]
    public void HoldingAKeySkipsTheCutsceneButAShortPressDoesNot()
    {
        Run("click Menu/MainMenu/NewGame", "wait 1");
        Assert.Equal(0, BalanceSingleton<GameSettings>.instance.CURRENT_MODE);
        Run("hold Space 1.5", "wait 1");
        Assert.Equal("Cutscene", Scene);
        Assert.Equal("Scene: Game\n", Run("hold Space 4", "wait 2"));
    }

    [Fact]
    public void AButtonStillDownFromTheMenuCountsTheSkipDownBeforeItSkips()
    {
        Run("pad DPadDown", "pad Action1 1", "wait 1"); // New game by the pad, its button kept down into the cutscene
        Run("hold Space 1.5"); // a key starts the cutscene; held, the countdown runs
        Assert.Equal("Cutscene", Scene);
        Assert.Equal("Scene: Game\n", Run("wait 2", "pad Action1 0", "wait 1"));
    }

    [Fact]
    public void WithoutSavesContinueAndLoadAreHidden()
    {
        var screen = Run("show");
        Assert.DoesNotContain("MainMenu/Continue", screen);
        Assert.DoesNotContain("MainMenu/Load", screen);
    }

    [Fact]
    public void CreditsReturnToTheMenuAndExitQuits()
    {
        Assert.Equal("Scene: credits\n", Run("click Menu/MainMenu/Credits", "wait 1"));
        Assert.Equal("Scene: MainMenu\n", Run("wait 12"));
        Run("wait 1", "click Menu/MainMenu/Exit");
        Assert.True(EngineLoop.QuitRequested);
    }

    [Fact]
    public void AppliedSettingsAreSavedAndComeBackAtTheNextStart()
    {
        Run("click Menu/MainMenu/Settings", "click Menu/Settings/Quality/Previous", "set Menu/Settings/MusicVolume 20",
            "click Menu/Settings/VSync/Next", "click Menu/Settings/Apply");
        Assert.Contains("\"quality\"", File.ReadAllText(Path.Combine(Home, "Documents/DefaultCompany/Game/GameSettings.ini")));
        QualitySettings.SetQualityLevel(5);
        Host.Boot(Home);
        Run("wait 5");
        Assert.Equal(2, QualitySettings.GetQualityLevel());
        Assert.True(QualityManager.vSync);
        Assert.Equal(6.02f, Volume("MusicMixer"), 2);
    }

    [Fact]
    public void ClosingSettingsWithoutApplyRevertsTheVolumeAndKeys()
    {
        var before = Volume("SoundMixer");
        Run("click Menu/MainMenu/Settings", "set Menu/Settings/SoundVolume 5");
        Assert.NotEqual(before, Volume("SoundMixer"));
        Run("click Menu/Settings/KeyCameraUp", "press Q");
        Assert.Equal(KeyCode.Q, KB.KC(KB.KeyTypes.CameraUp));
        Run("click Menu/Settings/Close");
        Assert.Equal(before, Volume("SoundMixer"));
        Assert.Equal(KeyCode.W, KB.KC(KB.KeyTypes.CameraUp));
        Assert.False(File.Exists(Path.Combine(Home, "Documents/DefaultCompany/Game/GameSettings.ini")));
    }

    [Fact]
    public void AKeyBoundToAnotherActionIsRefused()
    {
        Run("click Menu/MainMenu/Settings", "click Menu/Settings/KeyCameraUp", "press S");
        Assert.Equal(KeyCode.W, KB.KC(KB.KeyTypes.CameraUp));
        Run("click Menu/Settings/Close");
    }

    [Fact]
    public void TheResolutionAndFullScreenComeBackAtTheNextStart()
    {
        Run("click Menu/MainMenu/Settings", "click Menu/Settings/Resolution/Next", "click Menu/Settings/Fullscreen/Next", "click Menu/Settings/Apply");
        Host.Boot(Home);
        var shown = Run("wait 5", "click Menu/MainMenu/Settings", "show Menu/Settings");
        Assert.Contains("Menu/Settings/Fullscreen/Values/$20017: On\n", shown);
        Assert.Contains("Menu/Settings/Resolution/Values/Value(Clone): 1920x1080\n", shown);
    }

    [Fact]
    public void SwappedKeysGoBackOnCloseAndComeBackAppliedAtTheNextStart()
    {
        string[] swap = { "click Menu/MainMenu/Settings", "click Menu/Settings/KeyCameraUp", "press Q", "wait 0.1", "click Menu/Settings/KeyCameraDown", "press W", "wait 0.1",
            "click Menu/Settings/KeyCameraUp", "press S", "wait 0.1" };
        Run(swap);
        Run("click Menu/Settings/Close");
        Assert.Equal((KeyCode.W, KeyCode.S), (KB.KC(KB.KeyTypes.CameraUp), KB.KC(KB.KeyTypes.CameraDown)));
        Run(swap);
        Run("click Menu/Settings/Apply");
        (KB.keys[KB.KeyTypes.CameraUp], KB.keys[KB.KeyTypes.CameraDown]) = (KeyCode.W, KeyCode.S); // a new process' keys
        Host.Boot(Home);
        Run("wait 5");
        Assert.Equal((KeyCode.S, KeyCode.W), (KB.KC(KB.KeyTypes.CameraUp), KB.KC(KB.KeyTypes.CameraDown)));
    }

    [Fact]
    public void TheMenusLanguageDropdownShowsTheLanguageInForce()
    {
        Run("click Menu/MainMenu/Settings", "click Menu/Settings/Languages/Next", "click Menu/Settings/Apply");
        Assert.Contains("Menu/MainMenu/Language/Label: Русский\n", Run("show"));
        Host.Boot(Home);
        Assert.Contains("Menu/MainMenu/Language/Label: Русский\n", Run("wait 5", "show"));
        Assert.Contains("Menu/MainMenu/NewGame/Text: New game\n", Run("set Menu/MainMenu/Language 0", "show"));
    }

    [Fact]
    public void ChoosingALanguageRelocalizesTheTextsAndTheDates()
    {
        Run("set Menu/MainMenu/Language 1");
        Assert.Contains("Menu/MainMenu/NewGame/Text: Новая игра", Run("show"));
        Assert.Equal("Март", Misc.MonthToString(3));
        Assert.Equal("01.03.1984", new System.DateTime(1984, 3, 1).ToString(false));
        Run("set Menu/MainMenu/Language 0");
        Assert.Contains("Menu/MainMenu/NewGame/Text: New game", Run("show"));
        Assert.Equal("3/1/1984", new System.DateTime(1984, 3, 1).ToString(false));
        Assert.Equal("{string 99999 not found}", LC.T(99999));
    }

    [Fact]
    public void TheInGameMenuPausesAndItsExitReturnsToTheMainMenu()
    {
        NewGame();
        Run("press Escape", "wait 0.5");
        Assert.True(TimeManager.instance.paused);
        var clock = TimeManager.instance.DateTime;
        Run("wait 2");
        Assert.Equal(clock, TimeManager.instance.DateTime);
        Run("click OverlappingWindows/InGameMenu/Exit", "wait 0.2", "press Escape", "wait 0.2");
        Assert.Contains("OverlappingWindows/InGameMenu/Exit", Run("show"));
        Assert.DoesNotContain("OverlappingWindows/ExitConfirmation", Run("show"));
        Run("press Escape", "wait 0.2");
        Assert.False(TimeManager.instance.paused);
        Assert.True(TimeManager.instance.DateTime > clock);
        Run("click SceneGui/hud/menu", "click OverlappingWindows/InGameMenu/Exit");
        Assert.Equal("Scene: MainMenu\n", Run("click OverlappingWindows/ExitConfirmation/Yes", "wait 3"));
        Assert.Equal(1f, Time.timeScale);
        var menu = Run("wait 1", "show Menu/MainMenu");
        Assert.Contains("MainMenu/Continue", menu);
        Assert.Contains("MainMenu/Load", menu);
    }
}
