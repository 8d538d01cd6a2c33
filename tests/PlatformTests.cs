using System;
using System.Collections.Generic;
using System.Globalization;
using Process = System.Diagnostics.Process;
using ProcessStartInfo = System.Diagnostics.ProcessStartInfo;
using System.IO;
using System.Linq;
using System.Reflection;
using Galaxy.Api;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlatformTests : Play
{
    static readonly string Saves = Path.Combine(Home, "Documents/DefaultCompany/Game/Saves");
    static readonly string Cloud = Path.Combine(Home, ".local/share/DefaultCompany/Game/Cloud");

    /// <summary>A whole start of the player in its own process (the services and the cloud check run once a start).</summary>
    static string Start(params string[] lines)
    {
        var input = Path.Combine(Home, "input.txt");
        File.WriteAllLines(input, lines);
        var p = Process.Start(new ProcessStartInfo("dotnet") { ArgumentList = { Path.Combine(AppContext.BaseDirectory, "Host.dll"), input, Home }, RedirectStandardOutput = true, RedirectStandardError = true });
        var errors = p.StandardError.ReadToEndAsync();
        var output = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        return output + errors.Result;
    }

    static bool Shown(string path) => GameObject.Find(path) != null;
    static readonly FieldInfo Service = typeof(ServicesController).GetField("s_Service", BindingFlags.NonPublic | BindingFlags.Static);

    /// <summary>Runs the play with the facade handing on to the given platform controller.</summary>
    void With(IServiceController store, Action play)
    {
        var steam = Service.GetValue(null);
        Service.SetValue(null, store);
        try { play(); }
        finally { Service.SetValue(null, steam); }
    }

    // --- the services facade ---

    [Fact]
    public void AtTheStartTheServicesPickSteamAndTheChapterIsForSale()
    {
        var output = Start("wait 5", "show", "click Menu/MainMenu/BuyDlc", "wait 3");
        Assert.Contains("SteamAPI_Init() failed for app 475550", output);
        Assert.Contains("Menu/MainMenu/BuyDlc/Text: Buy the chapter", output);
        Assert.DoesNotContain("Menu/MainMenu/StartDlc", output);
        Assert.Contains("OpenURL steam://store/616950", output);
    }

    [Fact]
    public void UnpaidChapterBuyAsksTheStoreAfterTwoSecondsAndStartStaysHidden()
    {
        Run("wait 5");
        Assert.True(Shown("Menu/MainMenu/BuyDlc"));
        Assert.False(Shown("Menu/MainMenu/StartDlc") || Shown("Menu/MainMenu/DlcProgress"));
        Application.OpenedUrls.Clear();
        Run("click Menu/MainMenu/BuyDlc", "wait 1");
        var buy = Host.Find("Menu/MainMenu/BuyDlc").GetComponent<Button>();
        Assert.False(buy.interactable);
        Assert.Empty(Application.OpenedUrls);
        Run("wait 1.1");
        Assert.True(buy.interactable);
        Assert.Equal(new[] { "steam://store/616950" }, Application.OpenedUrls);
        Run("wait 3");
        Assert.False(Shown("Menu/MainMenu/StartDlc"));
    }

    class PaidStore : IServiceController, IDlcController
    {
        public float Progress;
        public bool IsDlcInstalled(ChaptersSettings.Chapters chapter) => true;
        public void InstallDlc(ChaptersSettings.Chapters chapter) { }
        public void PurchaseDlc(ChaptersSettings.Chapters chapter) { }
        public float GetDlcDownloadProgress(ChaptersSettings.Chapters chapter) => Progress;
    }

    [Fact]
    public void PaidChapterShowsStartWhileItDownloadsButItsBundlesDoNotShip()
    {
        var store = new PaidStore { Progress = 0.5f };
        With(store, () =>
        {
            var screen = Run("wait 5", "show");
            Assert.Contains("Menu/MainMenu/DlcProgress/Text: 50%", screen);
            Assert.Contains("Menu/MainMenu/StartDlc/Text", screen);
            Assert.DoesNotContain("Menu/MainMenu/BuyDlc", screen);
            Assert.False(Host.Find("Menu/MainMenu/StartDlc").GetComponent<Button>().interactable);
            store.Progress = 1;
            Run("wait 0.5");
            Assert.False(Shown("Menu/MainMenu/StartDlc") || Shown("Menu/MainMenu/BuyDlc") || Shown("Menu/MainMenu/DlcProgress"));
        });
    }

    class Achievements : IServiceController, IAchievementsController
    {
        public readonly System.Collections.Generic.List<string> Ids = new System.Collections.Generic.List<string>();
        public void UnlockAchievement(string id) { if (id != null) Ids.Add(id); }
    }

    [Fact]
    public void AConfirmedReportAndTheFleeingEndingUnlockTheirAchievements()
    {
        var store = new Achievements();
        With(store, () =>
        {
            NewGame();
            var quests = QuestManager.instance;
            var man = Tenant("tenant_man");
            quests.InvokeCondition<DialogueCondition>("intro_done");
            Run("wait 0.2");
            quests.InvokeCondition<InstallSpyDeviceCondition>(InventoryItemBase.FindItem("camera_lvl0"), man.apartment, -1);
            Run("wait 0.2");
            quests.InvokeCondition<FindInfoCondition>(man.Data, InventoryItemBase.FindItem("vodka"));
            Run("wait 0.2");
            quests.InvokeCondition<SendReportCondition>(man, new[] { "vodka" }, SendReportCondition.ReportState.Success);
            Run("wait 0.2");
            Assert.Equal(new[] { "INFORMER" }, store.Ids);
            Call();
            Call(5, 2); // the future: flee the country
            Run("wait 4");
            Assert.Equal(new[] { "INFORMER", "NO_MANS_SKY" }, store.Ids);
        });
    }

    [Fact]
    public void AGameSavedToTheCloudComesBackWhenTheLocalSavesAreGone()
    {
        Start("wait 5", "click Menu/MainMenu/NewGame", "wait 1", "hold Space 4", "wait 5");
        var cloud = Directory.GetFiles(Path.Combine(Cloud, "Saves")).Select(Path.GetFileName).OrderBy(f => f).ToArray();
        Assert.Equal(cloud, Directory.GetFiles(Saves).Select(Path.GetFileName).OrderBy(f => f).ToArray());
        Assert.Equal(new[] { ".bin", ".data" }, cloud.Select(Path.GetExtension));
        Directory.Delete(Saves, true);
        var output = Start("wait 5", "show");
        Assert.Contains("Menu/MainMenu/Continue/Text", output);
        Assert.Equal(cloud, Directory.GetFiles(Saves).Select(Path.GetFileName).OrderBy(f => f).ToArray());
    }

    [Fact]
    public void ACloudFileOutsideTheSavesFolderIsRefused()
    {
        Directory.CreateDirectory(Path.Combine(Cloud, "OldSaves"));
        File.WriteAllText(Path.Combine(Cloud, "OldSaves/x.bin"), "x");
        var output = Start("wait 5", "show");
        Assert.Contains("Cloud save file OldSaves/x.bin is outside of the saves folder.", output);
        Assert.DoesNotContain("Menu/MainMenu/Continue", output);
        Assert.False(File.Exists(Path.Combine(Home, "Documents/DefaultCompany/Game/OldSaves/x.bin")));
    }

    [Fact]
    public void TheSteamBuildHasNoLocalizationControllerSoTheLogosPlayWithoutANotice()
    {
        Run("wait 0.5");
        Assert.False(ServicesController.IsLocalizationController());
        Assert.DoesNotContain("LoadNotice", Run("show"));
        Assert.True(Shown("Canvas/publisher"));
    }

    // --- Steam ---

    [Fact]
    public void SteamsLaunchCheckRefusesSoTheGameQuits()
    {
        Host.Boot(Home, "SteamLaunch");
        Assert.Equal("SteamLaunch", Scene);
        Assert.True(EngineLoop.QuitRequested);
    }

    [Fact]
    public void WithoutSteamTheOverlayOpensNoMenuAndAchievementsAreSkipped()
    {
        Run("wait 5", "click Menu/MainMenu/NewGame", "wait 1", "hold Space 4", "wait 2");
        Assert.Equal("Game", Scene);
        Callback<GameOverlayActivated_t>.Dispatch(new GameOverlayActivated_t { m_bActive = 1 });
        ServicesController.UnlockAchievement("THIEF DEAD_MAN");
        Run("wait 1");
        Assert.False(Shown("OverlappingWindows/InGameMenu"));
        Assert.DoesNotContain(Errors, e => e.Contains("Steam"));
    }

    [Fact]
    public void ThePromoBannerShowsAndClosingItStartsTheLogos()
    {
        Host.Boot(Home, "Banner");
        Assert.Contains("Banners/Banner/Close/Text: Close", Run("show"));
        Assert.True(Application.runInBackground);
        Run("press D");
        Assert.Equal("Close", UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.name);
        Assert.Equal("Scene: Logo\n", Run("click Banners/Banner/Close", "wait 0.1"));
        Assert.False(Application.runInBackground);
    }

    [Fact]
    public void TheBannerOpensTheStorePageOnceThenAdvertisesAndQuits()
    {
        Host.Boot(Home, "Banner");
        Application.OpenedUrls.Clear();
        Run("click Banners/Banner/Store", "click Banners/Banner/Store");
        Assert.Equal(new[] { "steam://nav/games/details/1421960" }, Application.OpenedUrls);
        Assert.False(EngineLoop.QuitRequested);
        Run("wait 0.5");
        Assert.Equal("steam://advertise/1421960", Application.OpenedUrls.Last());
        Assert.True(EngineLoop.QuitRequested);
    }

    [Fact]
    public void TheBannerSpeaksTheSavedLanguage()
    {
        Run("wait 5", "click Menu/MainMenu/Settings", "click Menu/Settings/Languages/Next", "click Menu/Settings/Apply");
        Host.Boot(Home, "Banner");
        Assert.Contains("Banners/Banner/Close/Text: Закрыть", Run("show"));
    }

    [Fact]
    public void ADatedPromoShowsOnlyOnItsDates()
    {
        Host.Boot(Home, "Banner");
        Banners Promo(string date)
        {
            var go = new GameObject("Promo");
            go.SetActive(false);
            var b = go.AddComponent<Banners>();
            b.Banner = new GameObject("Banner");
            b.Banner.SetActive(false);
            b.BannerScaller = go.AddComponent<CanvasScaler>();
            b.ButtonBanner = Kit.Button(go.transform, "Store");
            b.ButtonClose = Kit.Button(go.transform, "Close");
            b.ActivateByDates = true;
            b.Dates = new[] { date };
            go.SetActive(true);
            return b;
        }
        Assert.True(Promo(DateTime.Now.ToString("MM/dd/yy")).Banner.activeSelf);
        OnLocale("de-DE", () => Assert.True(Promo(DateTime.Now.ToString("MM/dd/yy", CultureInfo.InvariantCulture)).Banner.activeSelf)); // its dates read 11.14.20
        Assert.Equal("Banner", Scene);
        Promo("11/14/20");
        Assert.Equal("Scene: Logo\n", Run("wait 0.1"));
    }

    [Fact]
    public void AChinaSteamBuildShowsItsLoadNoticeThenTheLogosAndTheMenu()
    {
        With(ChinaSteamController.Instance, () =>
        {
            Host.Boot(Home);
            var screen = Run("wait 0.1", "show");
            Assert.Contains("Canvas/LoadNotice/Text: 抵制不良游戏", screen);
            Assert.False(Shown("Canvas/publisher"));
            screen = Run("wait 3", "show");
            Assert.False(Shown("Canvas/LoadNotice"));
            Assert.Contains("Canvas/publisher/Text: publisher", screen);
            NoErrors();
            Assert.Equal("Scene: MainMenu\n", Run("wait 5"));
            Run("wait 1");
            Assert.False(Shown("Menu/MainMenu/BuyDlc")); // its chapter comes with the build (whose bundles don't ship)
        });
    }

    [Fact]
    public void TheChinaSteamControllerIsMadeOnceAndGivesALoadNotice()
    {
        Run("wait 0.5");
        var china = ChinaSteamController.Instance;
        Assert.Same(china, ChinaSteamController.Instance);
        Assert.True(china.LoadNotice);
    }

    [Fact]
    public void OnAGermanLocaleAQuestSetsAnAnimatorFloatAsWritten()
    {
        var animator = Kit.Animator(new GameObject("Speaker"), "level:f");
        OnLocale("de-DE", new SetAnimatorParams { Animator = animator, Params = new Dictionary<string, string> { { "level", "0.5" } } }.Run); // a decimal comma
        Assert.Equal(0.5f, animator.GetFloat("level"));
    }

    [Fact]
    public void AStateWhoseSoundsSuitNoOneStopsItsSourceAndAnEarlyConsoleLogIsSkipped()
    {
        DebugConsole.Log("before the console starts");
        var go = new GameObject("Speaker");
        var source = Kit.Go("Source", go.transform).AddComponent<AudioSource>();
        source.Play();
        var audio = ScriptableObject.CreateInstance<ActionAudioSettings>();
        audio.Data = new GenderActionAudio { List = new[] { new ActionAudio { Tags = new List<ActionAudio.AudioTags> { ActionAudio.AudioTags.Man } } } };
        var enter = ScriptableObject.CreateInstance<AnimatorAudioCallback>();
        enter.Audio = audio;
        Kit.Animator(go).runtimeAnimatorController.states.Add(new RuntimeAnimatorController.State { name = "talk", behaviours = { enter } });
        Run("wait 0.1");
        Assert.False(source.isPlaying);
        NoErrors();
    }

    [Fact]
    public void TheSelectionOutlineMasksMoreThanThirtyMaterialsAndTurnsInWorldSpaceAreTheWorlds()
    {
        var outline = new GameObject("Camera").AddComponent<OutlineSpriteRenderer>();
        outline.GreenMaskShader = Shader.Find("GreenMask");
        outline.SelectionMask = 1 << 9;
        var shelf = new GameObject("Shelf");
        for (int i = 0; i < 31; i++)
        {
            var book = Kit.Go("book", shelf.transform);
            book.layer = 9;
            book.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Sprite")) { mainTexture = new Texture2D(1, 1) };
        }
        OutlineSpriteRenderer.Select(shelf);
        outline.gameObject.SendMessage("OnPreRender");
        NoErrors();

        shelf.transform.rotation = Quaternion.Euler(0, 0, 90);
        outline.StartCoroutine(shelf.transform.Rotate(new Vector3(0, 90, 0), 0.5f, Space.World));
        Run("wait 1");
        Assert.True(Quaternion.Angle(Quaternion.Euler(0, 90, 0) * Quaternion.Euler(0, 0, 90), shelf.transform.rotation) < 0.1f);
    }

    [Fact]
    public void ALanguageDisabledForABuildIsNoLongerSupported()
    {
        var settings = ScriptableObject.CreateInstance<LanguageSettings>();
        var langs = new List<LanguageSettings.Language>
        {
            new LanguageSettings.Language { Lang = SystemLanguage.English, Sre = "en", Path = Path.Combine(Home, "en") },
            new LanguageSettings.Language { Lang = SystemLanguage.Russian, Sre = "ru", Path = Path.Combine(Home, "ru") },
        };
        typeof(LanguageSettings).GetField("m_SupportedLanguages", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(settings, langs);
        Assert.True(settings.IsSupported(SystemLanguage.Russian));
        settings.DisableLanguagesExcept(new[] { "en" });
        Assert.False(settings.IsSupported(SystemLanguage.Russian));
        Assert.Equal(SystemLanguage.English, settings.lang.Lang);
    }

    // --- launchers ---

    [Fact]
    public void TheSnailLauncherRefusesSoStoneQuits()
    {
        Run("wait 0.5");
        var stone = StoneController.Instance;
        Run("wait 0.1");
        Assert.True(EngineLoop.QuitRequested);
        Assert.Equal(new[] { "Fail! LOAD_LIBRARIES_FAILED" }, Errors);
        Assert.Same(stone, StoneController.Instance);
    }

    [Fact]
    public void TheAbyssLicenceRefusesSoItsGameManagerRetriesThriceThenFailsAndQuits()
    {
        Host.Boot(Home, "TheAbyss");
        var screen = Run("wait 0.1", "show");
        Assert.Contains("TheAbyss/ApiStatus: Connection failed... : TheAbyssNet.LicenseIssuesException", screen);
        Assert.Contains("Version:0.0.0-standin", screen);
        Run("wait 14");
        Assert.False(EngineLoop.QuitRequested);
        Run("wait 2");
        Assert.Equal(3, Debug.Messages.Count(m => m.message.Contains("Try init TheAbyssSDK")));
        Assert.True(EngineLoop.QuitRequested);
    }

    [Fact]
    public void AGrantedTheAbyssLicenceGoesOnToTheLogo()
    {
        Host.Boot(Home, "TheAbyss");
        Run("wait 0.1");
        UnityEngine.Object.FindObjectOfType<TheAbyssExample.GameManager>().OnInited.Invoke(); // as a granted licence's session does; the stand-in refuses
        Assert.Equal("Scene: Logo\n", Run("wait 0.1"));
    }

    [Fact]
    public void BeginningATheAbyssSessionByHandFailsTheSameWay()
    {
        Host.Boot(Home, "TheAbyss");
        Run("wait 0.1", "click TheAbyss/Session");
        Assert.Equal(2, Debug.Messages.Count(m => m.message == "CheckResult result = -400"));
        Assert.Contains("TheAbyss/ApiStatus: Connection failed... : TheAbyssNet.LicenseIssuesException", Run("show"));
        Assert.False(TheAbyssNet.TheAbyssApi.Instance.IsInitialized);
    }

    [Fact]
    public void DmmCannotStartButPlayGoesOn()
    {
        Run("wait 5");
        var dmm = DmmController.Instance;
        Run("wait 0.1");
        Assert.Equal(new[] { "DMM not initializated!" }, Errors);
        Assert.Same(dmm, DmmController.Instance);
        Assert.Equal("Scene: Cutscene\n", Run("click Menu/MainMenu/NewGame", "wait 1"));
    }

    [Fact]
    public void GalaxyStatsListenersPassTheirResultsOn()
    {
        var request = new StatsRequestListener();
        var store = new StatsStoreListener();
        request.OnUserStatsAndAchievementsRetrieveSuccess(null);
        string heard = "";
        request.RequestSuccess += () => heard += "got ";
        request.RequestFailed += () => heard += "not-got ";
        store.StorageSuccess += () => heard += "stored ";
        store.StorageFailed += () => heard += "not-stored";
        request.OnUserStatsAndAchievementsRetrieveSuccess(new GalaxyID());
        request.OnUserStatsAndAchievementsRetrieveFailure(new GalaxyID(), IUserStatsAndAchievementsRetrieveListener.FailureReason.FAILURE_REASON_UNDEFINED);
        store.OnUserStatsAndAchievementsStoreSuccess();
        store.OnUserStatsAndAchievementsStoreFailure(IStatsAndAchievementsStoreListener.FailureReason.FAILURE_REASON_UNDEFINED);
        Assert.Equal("got not-got stored not-stored", heard);
    }
}
