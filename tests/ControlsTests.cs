// The camera, the gamepad and focus, popups/tooltips/message box/Book tabs, and a development build.
using System.Linq;
using UnityEngine;
using Xunit;

public class ControlsTests : Play
{
    /// <summary>Where the camera glides to (it eases there over a few seconds).</summary>
    static Vector3 Aim => (Vector3)typeof(RTSCameraController).GetField("m_SmoothDamp", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(RTSCameraController.instance);
    static Vector3 Cam => RTSCameraController.instance.CameraObj.transform.localPosition;
    static int Money => Funds.instance.money;

    // ---------- camera ----------

    static void Near(float expected, float actual, float within = 0.5f) => Assert.InRange(actual, expected - within, expected + within);

    [Fact]
    public void TheCameraPansWithTheBoundKeysTheArrowsAndTheStickButTheStickNotWhilePaused()
    {
        NewGame();
        var start = Aim;
        Run("hold W 1");
        Near(start.y + 10, Aim.y); // DragSpeed 10 a second
        Assert.Equal(start.x, Aim.x);
        Run("hold LeftArrow 1");
        Near(start.x - 10, Aim.x);
        Run("pad RightStickDown 0.5", "wait 1", "pad RightStickDown 0");
        var down = Aim;
        Near(start.y + 5, down.y, 1);

        // Paused, the stick is ignored while the keys still pan.
        Run("pad Action3", "pad RightStickRight 1", "wait 1", "pad RightStickRight 0");
        Assert.True(TimeManager.instance.paused);
        Assert.Equal(down, Aim);
        Run("hold RightArrow 1");
        Near(down.x + 10, Aim.x);

        // Bound to another key in the settings, "up" pans by that key and no longer by W.
        Run("pad Action3", "click SceneGui/hud/menu", "click OverlappingWindows/InGameMenu/Settings", "click OverlappingWindows/Settings/KeyCameraUp",
            "press Q", "click OverlappingWindows/Settings/Apply", "press Escape");
        Assert.False(TimeManager.instance.paused);
        var before = Aim;
        Run("hold W 1");
        Assert.Equal(before.y, Aim.y);
        Run("hold Q 1");
        Near(before.y + 10, Aim.y);
        NoErrors();
    }

    [Fact]
    public void TheCameraZoomsByWheelKeysAndPadAndStaysInItsBounds()
    {
        NewGame();
        Run("scroll 1");
        Assert.Equal(-18, Aim.z, 3); // from -20, ZoomPower 2 a notch
        Run("press Minus");
        Assert.Equal(-19, Aim.z, 3); // a frame of the key
        Run("hold Minus 1", "scroll -2");
        Assert.Equal(-30, Aim.z, 3); // ZMin
        Run("pad RightTrigger 1", "pad RightStickUp 1");
        Assert.InRange(Aim.z, -29.5f, -27);
        Run("wait 1", "pad RightStickUp 0", "pad RightTrigger 0", "scroll 2");
        Assert.Equal(-12, Aim.z, 3); // ZMax

        // Panning stops at the bounds' edge, the nearer the farther the camera is zoomed out.
        Run("hold D 8");
        var edge = Aim.x;
        Run("hold D 1");
        Assert.Equal(edge, Aim.x, 3);
        Run("hold Minus 1");
        Assert.True(Aim.x < edge - 3, Aim.ToString());
        NoErrors();
    }

    [Fact]
    public void DraggingTheMouseOverTheWorldDragsTheCamera()
    {
        NewGame();
        var start = Aim;
        // The pointer moves right: the view follows it, the camera goes left; then down: the camera goes up.
        Run("drag Building/flat_00/apartment_00/worktable Building/flat_00/apartment_00/Props/shelf");
        var dragged = Aim;
        Assert.True(dragged.x < start.x - 0.5f, dragged.ToString());
        Run("drag Floors/Floor1 Floors/Floor0");
        Assert.True(Aim.y > dragged.y + 0.5f, Aim.ToString());
        Near(dragged.x, Aim.x, 0.1f);
        NoErrors();
    }

    [Fact]
    public void TheCameraFollowsThePlayerWalkingByStickAndTheStickButtonCentresIt()
    {
        NewGame();
        Run("hold W 1");
        Run("pad LeftStickRight 1", "wait 1", "pad LeftStickRight 0");
        var anchor = Player.instance.Anchor.position;
        Assert.True(anchor.x > 6, anchor.ToString());
        Assert.Equal(anchor.x, Aim.x, 3);
        Assert.Equal(anchor.y, Aim.y, 3);
        Run("hold A 1", "hold S 1");
        Near(anchor.x - 10, Aim.x);
        Run("pad LeftStickButton");
        Assert.Equal(anchor.x, Aim.x, 3);
        Assert.Equal(anchor.y, Aim.y, 3);
        NoErrors();
    }

    [Fact]
    public void TheBasementLockKeepsTheCameraDownAndComesBackFromASave()
    {
        Host.Boot(Home, null, true);
        NewGame();
        Run("set SceneGui/cheats/basement true", "wait 10"); // it zooms there, then locks
        var anchor = RTSCameraController.instance.LockAnchor.position;
        Assert.Equal(anchor.x, Aim.x, 3);
        Assert.Equal(anchor.y, Aim.y, 3);
        Assert.Equal(-10, Aim.z, 3); // ZMinLock
        Run("hold W 3", "wait 2");
        Assert.InRange(Aim.y, 3, 4); // the basement's box
        var saved = Cam;
        Run("press I+O+P", "wait 1"); // the development build's save keys

        Run("set SceneGui/cheats/basement false", "hold W 3");
        Assert.True(Aim.y > 10, Aim.ToString());

        Run("click SceneGui/hud/menu", "click OverlappingWindows/InGameMenu/Load", "click OverlappingWindows/Saves/List0/LoadButtonTemplate(Clone)", "wait 5");
        Near(saved.x, Cam.x, 0.2f);
        Near(saved.y, Cam.y, 0.2f);
        Assert.Equal(-10, Aim.z, 3);
        Run("hold W 3");
        Assert.InRange(Aim.y, 3, 4);
        NoErrors();
    }

    [Fact]
    public void TheMinistrysBasementLockAtTheFastSpeedLetsTheCameraGoWhenItEnds()
    {
        NewGame();
        Call();
        Call(1, 4); // the police: lock the basement
        Run("set SceneGui/hud/speed_up true", "wait 10");
        Assert.Equal(-10, Aim.z, 3); // zoomed there and locked, the order still on
        Until(() => GameObject.Find("SceneGui/bill") != null); // a day on, the first bill falls due and stops the clock
        Run("click SceneGui/bill/Pay");
        Until(() => !FloorSelector.instance.Lock);
        Run("hold W 3");
        Assert.True(Aim.y > 10, Aim.ToString());
        NoErrors();
    }

    // ---------- gamepad and focus ----------

    static GuiManager Gui => GuiManager.instance;
    static string Focused => Gui.m_Closeable.Count > 0 ? Gui.m_Closeable.Peek().name : null;
    static string Cell => Gui.CurrentSelectable.GetComponent<ShopCell>().m_Item.name;

    [Fact]
    public void WithTheStickAtRestThePadsActionButtonClicksTheSelectorsButton()
    {
        var selector = new GameObject("selector").AddComponent<SelectorManager>();
        Run("wait 0.1"); // at the logo, which takes no input
        var button = new GameObject("button").AddComponent<UnityEngine.UI.Button>();
        int clicks = 0;
        button.onClick.AddListener(() => clicks++);
        selector.AddButtons(new System.Collections.Generic.List<UnityEngine.UI.Button> { button });
        Run("pad Action1");
        Assert.Equal(1, clicks);
    }

    [Fact]
    public void ThePadsButtonsOpenTheWindowsAndToggleTimeByThePadsMakeAndTheMouseFreesTheCursor()
    {
        NewGame();
        Run("pad LeftBumper");
        Assert.True(InventoryWindow.instance.Shown);
        Assert.Equal(InputService.InputTypes.XBoxController, InputService.inputType);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.False(Cursor.visible);
        Run("pad RightBumper", "wait 1");
        Assert.True(Book.instance.Shown);
        Assert.True(Book.instance.m_QuestsPage.selected);
        Run("pad View");
        Assert.True(SceneGui.instance.m_ShopWindow.Shown);
        Run("pad Start"); // not an Xbox One pad's button
        Assert.Null(Object.FindObjectOfType<InGameMenuWindow>());
        Run("pad Menu", "pad Menu", "wait 1");
        Assert.False(SceneGui.instance.m_ShopWindow.Shown);
        Assert.False(Book.instance.Shown);
        Run("pad Menu");
        Assert.NotNull(Object.FindObjectOfType<InGameMenuWindow>());
        Run("pad Menu", "pad Action3");
        Assert.Null(Object.FindObjectOfType<InGameMenuWindow>());
        Assert.True(TimeManager.instance.paused);
        Run("pad Action4");
        Assert.True(SceneGui.instance.m_AccelerationButton.isOn);
        Assert.False(TimeManager.instance.paused);

        // A PlayStation pad's Options and Share are its Start and Back; an Xbox pad's Menu does nothing there.
        Run("pad connect Wireless Controller PlayStation", "pad Options");
        Assert.Equal(InputService.InputTypes.PSController, InputService.inputType);
        Assert.NotNull(Object.FindObjectOfType<InGameMenuWindow>());
        Run("pad Options", "pad Share");
        Assert.Null(Object.FindObjectOfType<InGameMenuWindow>());
        Assert.True(SceneGui.instance.m_ShopWindow.Shown);
        Run("pad Menu");
        Assert.True(SceneGui.instance.m_ShopWindow.Shown);

        // A key is the mouse's side again: Escape closes the top window and frees the cursor.
        Run("press Escape", "wait 0.1");
        Assert.False(SceneGui.instance.m_ShopWindow.Shown);
        Assert.True(InputService.IsMouse());
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.True(Cursor.visible);
        NoErrors();
    }

    [Fact]
    public void TheDPadMovesTheFocusBetweenTheLeftMiddleAndRightPanesAndAction1ActsInTheFocusedOne()
    {
        NewGame();
        Run("pad LeftBumper", "pad RightBumper", "wait 1");
        Assert.Equal("book", Focused);
        Run("pad DPadLeft");
        Assert.Equal("inventory", Focused);
        Run("pad View");
        Assert.Equal("shop", Focused);
        Assert.Equal("camera_lvl0", Cell);
        // The cells lie two a row: right to the tap, down to the tools; right again, past the row's end, the book.
        Run("pad DPadRight", "pad DPadDown");
        Assert.Equal("tools", Cell);
        Run("pad DPadRight");
        Assert.Equal("book", Focused);
        Run("pad Action1", "wait 3");
        Assert.Equal(1000, Money);
        Run("pad DPadLeft", "pad DPadLeft", "pad DPadLeft"); // back to the shop's tools, left to the poster, past the edge
        Assert.Equal("inventory", Focused);
        Run("pad DPadRight", "pad DPadUp"); // the poster again, up to the camera
        Assert.Equal("shop", Focused);
        Assert.Equal("camera_lvl0", Cell);
        Run("pad Action1", "wait 3"); // buys it
        Assert.Equal(950, Money);
        Assert.Equal(1, Player.instance.inventory.Count(i => i.name == "camera_lvl0"));
        NoErrors();
    }

    [Fact]
    public void ThePadWorksTheInGameMenuAndTheSettingsSlidersAndTheMenuHasTheFocusBackAfterSettings()
    {
        NewGame();
        Run("pad Menu", "pad DPadDown", "pad DPadDown", "pad Action1", "wait 0.5"); // Continue, Load, Settings
        Assert.Equal("Settings", Focused);
        Run(Enumerable.Repeat("pad DPadDown", 5).ToArray()); // quality, full screen, resolution, vsync, language, music
        Run("pad DPadRight", "pad DPadRight");
        Assert.Equal("OverlappingWindows/Settings/MusicVolume/Value: 52\n", Run("show OverlappingWindows/Settings/MusicVolume"));
        Run("pad Menu", "wait 0.5"); // closes the settings
        Assert.Equal("InGameMenu", Focused);
        Assert.Equal("Settings", Gui.CurrentSelectable.name);
        Run("pad DPadDown", "pad Action1", "wait 0.5");
        Assert.Equal("ExitConfirmation", Focused);
        NoErrors();
    }

    [Fact]
    public void ThePadLoadsASaveFromTheSavesWindowOfEitherMenuAndOpensAndClosesTheBetaWindow()
    {
        NewGame();
        var player = Player.instance;
        Run("pad Menu", "pad DPadDown", "pad Action1", "wait 0.5"); // Continue, Load
        Assert.Equal("Tab0", Gui.CurrentSelectable.name); // the tabs and Close in a row, the saves below
        Run("pad DPadDown", "pad Action1", "wait 3");
        Assert.NotSame(player, Player.instance); // the game loaded again
        Run("pad Menu", "pad DPadDown", "pad DPadDown", "pad DPadDown", "pad Action1", "pad Action1", "wait 3"); // Exit, Yes
        Run(Enumerable.Repeat("pad DPadDown", 8).ToArray()); // Continue, New game, New game (easy), Load, … Beta
        Run("pad Action1", "wait 0.5");
        Assert.Equal("Page", Gui.CurrentSelectable.name);
        Run("pad DPadDown", "pad Action1", "wait 0.5");
        Assert.Null(GameObject.Find("Menu/MainMenu/BetaWindow"));
        Run("pad DPadDown", "pad DPadDown", "pad DPadDown", "pad Action1", "wait 0.5", "pad DPadDown");
        Assert.Equal("Scene: Game\n", Run("pad Action1", "wait 3"));
        NoErrors();
    }

    [Fact]
    public void KnockingAtADoorShakesThePadWithTheKnocks()
    {
        NewGame();
        Run("pad connect Xbox One Controller", "click Floors/ground1", "wait 5", "click Building/flat_01/apartment_01/Door", "wait 0.5", "click SceneGui/player_actions/ActionButton(Clone)#2");
        Until(() => Run("show SceneGui/hud/date").Contains("pad vibration: 1"), 5);
        NoErrors();
    }

    [Fact]
    public void ThePadSelectsTheNearestObjectTheDPadAnotherAndAction1OpensItsActions()
    {
        NewGame();
        Assert.Null(InteractionArea.instance.GetCurrentObject()); // the mouse's player picks by pointer
        Run("pad LeftStickButton", "wait 0.1");
        Assert.Equal("shelf", InteractionArea.instance.GetCurrentObject().name);
        Assert.Contains("SceneGui/interaction_area/icon/obj_name: Shelf", Run("show SceneGui/interaction_area"));
        Run("pad DPadLeft", "wait 0.1");
        Assert.Equal("worktable", InteractionArea.instance.GetCurrentObject().name);
        Assert.DoesNotContain("obj_name", Run("show SceneGui/interaction_area"));
        Run("pad Action1", "wait 0.5");
        Assert.True(PlayerActionsUI.instance.Shown);
        Run("pad Action2", "pad DPadRight", "wait 0.1");
        Assert.False(PlayerActionsUI.instance.Shown);
        Assert.Equal("shelf", InteractionArea.instance.GetCurrentObject().name);
        NoErrors();
    }

    [Fact]
    public void ThePadChangesTheBooksTabsPaysABillAndOpensATenantsDossierFromHisPhoto()
    {
        NewGame();
        Run(new[] { "pad RightBumper", "wait 1" }.Concat(Enumerable.Repeat("pad DPadRight", 6)).ToArray()); // the tabs lie in a row: quests … bills
        Run("pad Action1", "pad DPadUp");
        Assert.True(Book.instance.m_BillsPage.selected);
        Assert.Equal("Pay", Gui.CurrentSelectable.name);
        Run("pad Action1", "wait 1");
        Assert.Equal(900, Money);
        Assert.Empty(BillChecker.instance.bills.Cast<object>());

        // The paid bill gone, the first tab has the focus: right to the dossiers, up past flat 3's row to the photo of flat 2's tenant.
        Run("pad DPadRight", "pad DPadRight", "pad DPadRight", "pad Action1", "pad DPadUp", "pad DPadUp", "pad Action1", "wait 0.5");
        Assert.Same(Flat(2).roomers[0], Book.instance.m_Dossier.Npc);
        Run("pad Action1", "wait 0.5"); // Back
        Assert.True(Book.instance.m_DossierIndex.activeSelf);
        NoErrors();
    }

    [Fact]
    public void ThePadRepairsFlat3FromItsDossierRowAndRentsItInTheRentWindow()
    {
        NewGame();
        Run("pad RightBumper", "wait 1", "pad DPadRight", "pad DPadRight", "pad DPadRight", "pad Action1", "pad DPadUp"); // the dossiers, flat 3's row
        Run("pad Action1", "pad Action4"); // repairs it, at the fast speed
        Assert.True(Flat(3).repairing);
        Until(() => Flat(3).CanRent());
        Run("pad Action1", "wait 0.5");
        Assert.Equal("rent", Focused);
        Assert.Equal("Previous", Gui.CurrentSelectable.name);
        Run("pad DPadRight");
        Assert.Equal("Next", Gui.CurrentSelectable.name);
        Run("pad DPadDown");
        Assert.Equal("Close", Gui.CurrentSelectable.name);
        Run("pad DPadUp", "pad Action1", "wait 0.5"); // the window rents the shown candidate by Action1
        Assert.Equal(new[] { Tenant("candidate") }, Flat(3).roomers);
        Assert.Equal("book", Focused);
        NoErrors();
    }

    // ---------- popups, tooltips, message box, Book tabs ----------

    // A popup slides down into view by its height and back up, out of view, when it hides.
    static bool PopupShown => Popup.instance.transform.localPosition.y < -40;

    [Fact]
    public void TheDirectiveBillAndMailPopupsComeInTurnAndOnlyALeftClickOpensTheirBookPage()
    {
        NewGame();
        Assert.True(PopupShown);
        Assert.Contains("SceneGui/popup/directive/text: New directive", Run("show SceneGui/popup"));
        Run("click SceneGui/popup", "wait 2");
        Assert.True(Book.instance.Shown);
        Assert.True(Book.instance.m_DirectivesPage.selected);
        Assert.Contains("SceneGui/book/pages/directives/content/list/DirectiveView(Clone)/number: Directive No. 1", Run("show SceneGui/book"));
        Assert.True(PopupShown);
        Assert.Contains("SceneGui/popup/common/text: You have a new bill.", Run("show SceneGui/popup"));
        Run("click SceneGui/popup right", "wait 2"); // dismissed only
        Assert.True(Book.instance.m_DirectivesPage.selected);
        Assert.True(PopupShown);
        Assert.Contains("SceneGui/popup/common/text: New mail in the mailbox.", Run("show SceneGui/popup"));
        Run("wait 14");
        Assert.True(PopupShown);
        Run("wait 4"); // a popup left alone goes after its 15 s
        Assert.False(PopupShown);
        NoErrors();
    }

    [Fact]
    public void AForbiddenThingsTooltipShowsItsNameAMomentAfterThePointerComes()
    {
        NewGame();
        const string items = "SceneGui/book/pages/directives/content/list/DirectiveView(Clone)/icons/DirectiveItemView(Clone)";
        Run("click SceneGui/hud/book", "wait 1", "click SceneGui/book/pages/directives/tab", "click " + items);
        Assert.DoesNotContain("SceneGui/tooltip", Run("show"));
        Assert.Contains("SceneGui/tooltip/back/text: Vodka\n", Run("wait 1", "show"));
        var screen = Run("click " + items + "#2", "wait 1", "show");
        Assert.Contains("SceneGui/tooltip/back/text: Drinking\n", screen);
        Assert.DoesNotContain("Vodka", screen);
        NoErrors();
    }

    [Fact]
    public void TheBookShowsOneTabPageAtATimeAndOpensOnThePageItsCallerAsks()
    {
        NewGame();
        Run("click SceneGui/hud/book", "wait 1");
        foreach (var tab in new[] { "forbidden", "economics", "bills", "directives" })
        {
            Run("click SceneGui/book/pages/" + tab + "/tab");
            var pages = Book.instance.GetComponentsInChildren<TabPage>().Where(p => p.m_Content.activeSelf).Select(p => p.name);
            Assert.Equal(new[] { tab }, pages);
        }
        Assert.Contains("SceneGui/book/pages/directives/content/list/DirectiveView(Clone)/text:", Run("show SceneGui/book"));
        Run("click SceneGui/hud/book", "wait 1");
        Assert.False(Book.instance.Shown);

        // The HUD's money opens the economics page, a quest in the HUD's log the quests page.
        Run("click SceneGui/hud/money", "wait 1");
        Assert.True(Book.instance.Shown);
        Assert.True(Book.instance.m_EconomicsPage.selected);
        var economy = Run("show SceneGui/book/pages/economics");
        Assert.Contains("economics/content/rented: Rented apartments: 3/4\n", economy);
        Assert.Contains("economics/content/total: Money: $1000\n", economy);
        Run("click SceneGui/log/quests/QuestViewLog(Clone)", "wait 1");
        Assert.True(Book.instance.m_QuestsPage.selected);
        Assert.False(Book.instance.m_EconomicsPage.m_Content.activeSelf);
        NoErrors();
    }

    [Fact]
    public void TooLittleMoneyForARepairShowsAMessageBoxThatOkOrEscapeCloses()
    {
        NewGame();
        const string repair = "click SceneGui/book/pages/dossier/back/index/apartments/DossierApartmentInfo(Clone)#4/long/action";
        Run("click SceneGui/hud/shop");
        Run(Enumerable.Repeat("click SceneGui/shop/items/ShopCell(Clone)/buy", 15).ToArray());
        Assert.Equal(250, Money);
        Run("click SceneGui/shop/Close", "click SceneGui/hud/book", "wait 1", "click SceneGui/book/pages/dossier/tab", repair);
        var box = Run("show SceneGui/message_box");
        Assert.Contains("SceneGui/message_box/Text: Not enough money.\n", box);
        Assert.DoesNotContain("Cancel", box);
        Run("click SceneGui/message_box/Ok");
        Assert.DoesNotContain("message_box", Run("show SceneGui"));
        Run(repair, "press Escape");
        Assert.DoesNotContain("message_box", Run("show SceneGui"));
        Assert.True(Book.instance.Shown);
        Assert.Equal(250, Money);
        NoErrors();
    }

    // ---------- development build ----------

    [Fact]
    public void ADevelopmentBuildHasTheCheatsAndDebugPanelsAndKeys()
    {
        Host.Boot(Home, null, true);
        Assert.Contains("Menu/MainMenu/Version: main-2.5.1.0\n", Run("wait 5", "show Menu"));
        NewGame();
        var screen = Run("show");
        Assert.Contains("SceneGui/cheats/money/Text: +$\n", screen);
        Assert.Contains("gui: 30 fps 33.3 ms\n", screen);
        Assert.Matches("gui: \\d+MB\n", screen);
        Run("click SceneGui/cheats/money", "click SceneGui/cheats/state_points", "wait 3");
        Assert.Equal(4000, Money);
        Assert.Equal(400, Funds.instance.statePoints);
        Assert.Contains("SceneGui/hud/money/value: 4000\n", Run("show SceneGui/hud"));
        Run("click SceneGui/cheats/bomb");
        Assert.Equal(new[] { "bomb", "piano", "picture" }, Player.instance.inventory.Select(i => i.name).OrderBy(n => n));
        Run("press I");
        Assert.Equal(Resources.FindObjectsOfTypeAll<InventoryItemBase>().Select(i => i.name).Distinct().OrderBy(n => n), Player.instance.inventory.Select(i => i.name).OrderBy(n => n));

        Run("set SceneGui/cheats/fog false", "set SceneGui/cheats/music false");
        Assert.Null(GameObject.Find("MusicPlayer"));
        Assert.All(Resources.FindObjectsOfTypeAll<DarkZoneGameplay>().Where(d => d.gameObject.activeInHierarchy), d => Assert.False(d.enabled));
        var quality = QualitySettings.GetQualityLevel();
        Run("press LeftControl+Q");
        Assert.Equal(quality + 1, QualitySettings.GetQualityLevel());
        Run("press LeftShift+Q", "press LeftShift+Q");
        Assert.Equal(quality - 1, QualitySettings.GetQualityLevel());

        var console = SceneGui.instance.m_Debug.GetComponent<DebugConsole>().Scroll.gameObject;
        Assert.False(console.activeSelf);
        Run("press D");
        Assert.True(console.activeSelf);
        Assert.DoesNotContain("SceneGui/debug/selection", Run("show"));
        var stats = Run("click Building/flat_01/disgasting", "wait 0.1", "show SceneGui/debug/selection");
        var man = Object.FindObjectsOfType<Npc>().First(n => n.Data.name == "tenant_man");
        Assert.Contains("SceneGui/debug/selection/name: " + man.GetName() + "\n", stats);
        Assert.Contains("SceneGui/debug/selection/mood: ", stats);
        Assert.Contains("SceneGui/debug/selection/job: Worker\n", stats);
        Assert.Contains("selection/name: Telephone Ministry\n", Run("click Building/flat_00/PlayerStuff/phone", "wait 0.1", "show SceneGui/debug/selection"));

        Run("press C");
        Assert.DoesNotContain("SceneGui/cheats", Run("show"));
        NoErrors();
    }

    [Fact]
    public void AReleaseBuildHasNoCheatsNorDebugKeys()
    {
        Assert.Contains("Menu/MainMenu/Version: main-2.5.1.0\n", Run("wait 5", "show Menu"));
        NewGame();
        var quality = QualitySettings.GetQualityLevel();
        var screen = Run("press C", "press I", "press LeftControl+Q", "wait 1", "show");
        Assert.DoesNotContain("SceneGui/cheats", screen);
        Assert.DoesNotContain("gui:", screen);
        Assert.Equal(quality, QualitySettings.GetQualityLevel());
        Assert.Empty(Player.instance.inventory);
        NoErrors();
    }
}
