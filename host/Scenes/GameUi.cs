// The Game scene's ui part (see GameScene.cs): SceneGui with the HUD and every window the game's code opens, the
// overlapping in-game menu, the icons layer, the dialogue ui, the gamepad controller and the music, wired as the
// editor wires them. The ui's own labels are string ids 21000–22999.
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Yarn.Unity;
using Yarn.Unity.Example;

public static partial class GameUi
{
    public static void Build(GameRefs refs)
    {
        var canvas = Kit.Canvas("SceneGui");
        var root = canvas.transform;
        s_Templates = U(root, "templates", false).transform;
        var gui = refs.Gui = canvas.gameObject.With<SceneGui>();
        var group = canvas.gameObject.With<ToggleGroup>(g => g.allowSwitchOff = true);
        Common.Mixers(canvas.gameObject);
        var condition = ConditionTpl();
        var forbidden = DossierItemTpl<DossierForbiddenItemView>("DossierForbiddenItemView");
        var interest = DossierItemTpl<DossierInterestView>("DossierInterestView");
        interest.Stamp = I(interest.transform, "stamp", false).gameObject;

        // The HUD: money and state points, the date and clock, time controls and the windows' toggles.
        var hud = U(root, "hud").transform;
        var money = Btn(hud, "money", null, null).gameObject.With<Money>();
        Kit.On(money.GetComponent<Button>().onClick, money.ShowEconomyTab);
        gui.m_MoneyText = L(money.transform, "value");
        gui.m_MoneyAddText = L(money.transform, "add");
        gui.m_MoneyRemoveText = L(money.transform, "remove");
        gui.m_MoneyAnimator = Kit.Animator(money.gameObject, "Add", "Remove");
        gui.m_MoneyAudio = money.gameObject.With<AudioSource>();
        var points = U(hud, "state_points");
        gui.m_StatePointsText = L(points.transform, "value");
        gui.m_StatePointsAddText = L(points.transform, "add");
        gui.m_StatePointsRemoveText = L(points.transform, "remove");
        gui.m_StatePointsAnimator = Kit.Animator(points, "Add", "Remove");
        gui.m_DateText = L(hud, "date");
        var clock = U(hud, "clock");
        gui.m_ClockAnimator = Kit.Animator(clock, "day:b");
        gui.m_ClockArrow = U(clock.transform, "arrow").transform;
        gui.m_ClockAudio = clock.With<AudioSource>();
        refs.PauseToggle = gui.m_PauseButton = Kit.Toggle(hud, "pause", "$21000");
        gui.m_AccelerationButton = Kit.Toggle(hud, "speed_up", "$21001");
        foreach (var t in new[] { gui.m_PauseButton, gui.m_AccelerationButton }) Kit.Animator(t.gameObject, "Pressed:b", "Normal:b");
        var bookToggle = Kit.Toggle(hud, "book", "$21002");
        var inventoryToggle = Kit.Toggle(hud, "inventory", "$21003");
        money.Toggle = bookToggle;
        gui.m_FakeToggle = Kit.Toggle(root, "fake_toggle");
        gui.m_FakeToggle.group = group;

        // The in-game menu and what it opens, above the other windows (found by name).
        var over = Kit.Canvas("OverlappingWindows", null, 10).transform;
        var menu = Common.Window<InGameMenuWindow>("InGameMenu", over, false, w => w.OnCloseButtonPressed);
        var exit = Common.Window<ExitConfirmationWindow>("ExitConfirmation", over, false, w => w.Close);
        // The menu raises the pad's focus layer as it opens, and Saves and Settings one more.
        var saves = MenuScenes.SavesWindow(over, 2);
        var settings = MenuScenes.SettingsWindow(over, 2);
        menu.m_ContinueButton = Btn(menu.transform, "Continue", "$20001", menu.OnCloseButtonPressed);
        menu.m_NewGameButton = Btn(menu.transform, "NewGame", "$20002", menu.OnNewGameButtonPressed);
        Btn(menu.transform, "Load", "$20004", saves.Show);
        Btn(menu.transform, "Settings", "$20005", settings.Show);
        Btn(menu.transform, "Exit", "$20007", exit.Show);
        L(exit.transform, "Text", "$21006");
        Btn(exit.transform, "Yes", "$21007", exit.ExitToMainMenu);
        Btn(exit.transform, "No", "$21008", exit.Close);
        var fired = Common.Window<FiredWindow>("Fired", over, false, w => w.Close);
        fired.Message = L(fired.transform, "Message");
        Btn(fired.transform, "Ok", "$21009", fired.Close);
        foreach (var w in new Component[] { menu.Grid(), exit.Grid(), fired })
            foreach (var b in w.GetComponentsInChildren<Button>(true)) b.Pad(1);
        // The notice of a blow (fired, arrested) shakes the pad for half a second of game time: till it closes, as it pauses the game.
        var shakes = (System.Collections.IList)typeof(VibrateOnEnable).GetField("m_Settings", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .GetValue(fired.gameObject.With<VibrateOnEnable>());
        var shake = System.Activator.CreateInstance(shakes.GetType().GetGenericArguments()[0]);
        shake.GetType().GetField("Intensity").SetValue(shake, 1f);
        shake.GetType().GetField("Duration").SetValue(shake, 0.5f);
        shakes.Add(shake);
        Btn(hud, "menu", "$21005", menu.Show);

        var box = Common.Window<MessageBox>("message_box", root, false).Grid();
        Kit.On(box.GetComponent<CloseableWindow>().OnEscape, box.Close, false);
        box.m_WindowOutline = box.GetComponent<WindowOutline>();
        box.m_Text = Loc(box.transform, "Text");
        Kit.On(Btn(box.transform, "Ok", "$21009", null).Pad(1).onClick, box.Close, true);
        box.m_CloseButton = Btn(box.transform, "Cancel", "$21010", null).Pad(1).gameObject;
        Kit.On(box.m_CloseButton.GetComponent<Button>().onClick, box.Close, false);

        // An overdue bill or a beating's treatment must be paid: Esc does not close it.
        var bill = refs.Bill = Common.Window<BillWindow>("bill", root, false);
        L(bill.transform, "Title", "$21013");
        bill.Reason = Loc(bill.transform, "Reason");
        bill.Money = L(bill.transform, "Money");
        bill.Receiver = Loc(bill.transform, "Receiver");
        bill.ReceiverTextMain = "$21011";
        bill.ReceiverTextBlissfulDream = "$21050";
        Btn(bill.transform, "Pay", "$21012", bill.Pay);

        var book = refs.Book = BookWindow(root, forbidden, interest, condition);
        book.m_Toggle = bookToggle;
        Kit.On(bookToggle.onValueChanged, book.Show);
        Kit.On(book.GetComponent<CloseableWindow>().OnEscape, IsOn(bookToggle), false);
        Kit.On(book.GetComponent<CloseableWindow>().OnEscape, book.Show, false);

        var popup = U(root, "popup").With<Popup>(p => p.m_Toggle = bookToggle);
        var common = U(popup.transform, "common").With<CommonPopup>(c => c.m_Text = Loc(c.transform, "text"));
        var directive = U(popup.transform, "directive").With<DirectivePopup>();
        L(directive.transform, "text", "$21052");
        var quest = U(popup.transform, "quest").With<QuestPopup>(q => q.m_Toggle = bookToggle);
        quest.m_NewQuestTitle = L(quest.transform, "new", "$21053");
        quest.m_CompleteQuestTitle = L(quest.transform, "complete", "$21054");
        quest.m_ExpiredQuestTitle = L(quest.transform, "expired", "$21055", false);
        quest.m_QuestText = Loc(quest.transform, "text");
        quest.m_GiverImage = I(quest.transform, "giver");
        foreach (var v in new PopupView[] { common, directive, quest }) ((RectTransform)v.transform).sizeDelta = new Vector2(300, 80);

        var log = U(root, "log").With<Log>();
        log.gameObject.AddComponent<GroupedQuestViewsController>().ActiveQuests = true;
        log.ActiveQuestsList = List(log.transform, "quests", QuestViewLogTpl(condition.gameObject));

        var inventory = Inventory(root, inventoryToggle);
        gui.m_PropsInventoryWindow = PropsWindow(root);
        gui.m_ShopWindow = Shop(root);
        Btn(hud, "shop", "$21004", gui.m_ShopWindow.ShowAll);
        gui.m_NpcShopWindow = NpcShop(root);
        refs.Rent = Rent(root);

        // The worktable: the forms it opens are inactive templates beside it under SceneGui.
        var report = Report(root, forbidden);
        var blackmail = Blackmail(root, forbidden);
        var characteristics = Characteristics(root, interest);
        var worktable = gui.m_Worktable = Common.Window<Worktable>("worktable", root, false);
        var wt = worktable.transform;
        Kit.On(worktable.GetComponent<CloseableWindow>().OnEscape, worktable.Show, false);
        worktable.m_WindowOutline = worktable.GetComponent<WindowOutline>();
        worktable.m_ReportPrefab = report;
        worktable.m_BlackmailPrefab = blackmail;
        worktable.m_CharacteristicsPrefab = characteristics;
        worktable.m_ReportButton = Btn(wt, "Report", "$21034", worktable.ShowReport);
        worktable.m_BlackmailButton = Btn(wt, "Blackmail", "$21035", worktable.ShowBlackmail);
        worktable.m_CharacteristicButton = Btn(wt, "Characteristic", "$21036", worktable.ShowCharacteristics);
        Kit.On(Btn(wt, "Close", "$20012", null).onClick, worktable.Show, false);
        foreach (var b in wt.Grid().GetComponentsInChildren<Button>(true)) b.Pad();
        worktable.m_Book = book;
        worktable.m_Inventory = inventory;
        refs.WorktableTutorial = worktable.gameObject.With<WorktableTutorial>(w => w.StepsViews =
            Enumerable.Range(0, 6).Select(i => L(wt, "step" + i, "$" + (21056 + i), false).gameObject).ToArray());

        var telegram = gui.m_Telegram = refs.Telegrams = U(root, "telegram", false).With<TelegramsController>();
        var tt = telegram.transform;
        telegram.Unit = " $";
        telegram.Telegrams = Enumerable.Range(1, 7).Select(i => Kit.Asset<Telegram>("telegram_" + i)).ToArray();
        telegram.WinItem = Resources.Load<InventoryItem>("tools");
        telegram.MainText = L(tt, "text");
        telegram.MoneySample = Kit.Toggle(tt, "money", "");
        telegram.ItemSample = Kit.Toggle(U(tt, "items").transform, "item", "");
        I(telegram.ItemSample.transform, "Image");
        I(telegram.ItemSample.transform, "enable", false);
        Btn(tt, "Answer", "$21049", telegram.Answer);
        telegram.GameOver = U(root, "game_over", false).With<GameOverWindow>(g => g.m_Text = Loc(g.transform, "text"));

        var floors = U(root, "floor_selector").With<FloorSelector>();
        var container = U(floors.transform, "container", false);
        refs.FloorButtons = Enumerable.Range(0, 5).Select(i => Btn(container.transform, "floor" + i, (i + 1).ToString(), null)).ToArray();
        for (int i = 0; i < 5; i++) refs.FloorButtons[i].transform.localPosition = new Vector3(0, 40 * i, 0); // stacked as the floors: the stick steps by height
        Private(floors, "m_Container", container);
        Private(floors, "m_Buttons", refs.FloorButtons);
        Private(floors, "m_Images", refs.FloorButtons.Select(b => I(b.transform, "current", false)).ToArray());

        var actions = I(root, "player_actions");
        actions.raycastTarget = false;
        actions.gameObject.With<PlayerActionsUI>(p =>
        {
            p.ActionButton = ActionButtonTpl();
            p.MissingItemBubble = I(p.transform, "missing_item", false).gameObject;
            I(p.MissingItemBubble.transform, "item");
            p.MissingItemShowTime = 2f;
            p.MinAngle = 30;
        });
        U(root, "interaction_area").With<InteractionArea>(a =>
        {
            a.m_IconValue = (RectTransform)U(a.transform, "icon").transform;
            L(a.m_IconValue, "obj_name");
            a.InteractionMask = ~(1 << 2);
        });

        refs.Dialogue = Dialogue(root);
        Kit.Go("GamepadUIController").With<GamepadUIController>();
        var music = refs.Music = Music();
        Debugging(gui, music);
        refs.Icons = Icons();
        refs.MailboxWindow = parent =>
        {
            refs.MailWindow = Mailbox(parent);
            refs.MailPage = refs.MailWindow.Pages[0].GetComponent<MailboxPage>();
            return refs.MailWindow;
        };
    }

    static Book BookWindow(Transform root, DossierForbiddenItemView forbidden, DossierInterestView interest, GameObject condition)
    {
        var book = Common.Window<Book>("book", root, true);
        var go = book.gameObject;
        book.m_WindowOutline = go.GetComponent<WindowOutline>();
        go.AddComponent<GroupedQuestViewsController>().ActiveQuests = true;
        go.AddComponent<GroupedQuestViewsController>();
        book.m_BookAudio = go.With<AudioSource>();
        // Opening plays a clip whose end calls OnShow; closing one whose end calls OnClose.
        var a = book.m_Animator = Kit.Animator(go, "visible:b");
        State(a, "hidden");
        State(a, "opening", 0.3f, OnClipEnd("OnShow"));
        State(a, "shown");
        State(a, "closing", 0.3f, OnClipEnd("OnClose"));
        Transition(a, "hidden", "opening", "visible");
        Transition(a, "opening", "shown");
        Transition(a, "shown", "closing", "visible", false);
        Transition(a, "closing", "hidden");

        var pages = U(book.transform, "pages").transform;
        TabPage Page(string name, string label, string content = "content")
        {
            var p = U(pages, name).With<TabPage>();
            p.m_Button = Btn(p.transform, "tab", label, null).Pad();
            p.m_Button.transform.localPosition = new Vector3(pages.childCount * 60 - 240, -500); // the tabs in a row well below the pages' contents, for the pad
            p.m_SelectedButtonImage = I(p.m_Button.transform, "selected", false);
            p.m_Content = U(p.transform, content, false);
            return p;
        }
        Animator Glow(TabPage p) => Kit.Animator(p.m_Button.gameObject, "Show");

        // The quests' views stay active (they read their texts as they are made), whichever page is selected.
        var quests = book.m_QuestsPage = Page("quests", "$21014");
        var scroll = U(quests.transform, "scroll");
        var list = U(scroll.transform, "list").transform;
        scroll.With<ScrollRect>(s => s.content = (RectTransform)list);
        scroll.With<MoveableScrollRect>();
        var questView = QuestViewTpl(condition);
        book.m_ActiveQuestsList = List(list, "active", questView);
        book.m_InactiveQuestsList = List(list, "inactive", questView);
        book.m_QuestsButtonAnimator = Glow(quests);

        var directives = book.m_DirectivesPage = Page("directives", "$21015");
        var item = DirectiveItemTpl();
        book.m_DirectivesList = List(directives.m_Content.transform, "list", DirectiveViewTpl(item));
        book.m_DirectivesButtonAnimator = Glow(directives);

        var f = (book.m_ForbiddenPage = Page("forbidden", "$21016")).m_Content.transform;
        book.m_RedTitle = L(f, "red_title");
        book.m_ForbiddenRedList = List(f, "red", item);
        book.m_OrangeTitle = L(f, "orange_title");
        book.m_ForbiddenOrangeList = List(f, "orange", item);
        book.m_YellowTitle = L(f, "yellow_title");
        book.m_ForbiddenYellowList = List(f, "yellow", item);

        var dossier = book.m_DossierPage = Page("dossier", "$21017", "back");
        book.m_DossierButtonAnimator = Glow(dossier);
        book.m_NewInfoDossierAnimator = Kit.Animator(I(dossier.m_Button.transform, "new_info").gameObject, "Show");
        book.m_DossierIndex = U(dossier.m_Content.transform, "index");
        book.m_DossierApartmentsList = List(book.m_DossierIndex.transform, "apartments", ApartmentInfoTpl()).Grid();
        var d = book.m_Dossier = U(dossier.m_Content.transform, "npc_dossier", false).With<DossierView>();
        var dt = d.transform;
        d.m_Index = book.m_DossierIndex;
        d.m_WindowOutline = book.m_WindowOutline;
        d.m_Photo = I(dt, "photo");
        d.m_NameText = L(dt, "name");
        d.m_Age = L(dt, "age");
        d.m_Job = Loc(dt, "job");
        d.m_Desription = Loc(dt, "description");
        d.m_ForbiddenList = List(dt, "forbidden", forbidden).Grid(50, 50);
        d.m_Interests = List(dt, "interests", interest).Grid(50, 50);
        d.m_Interests.transform.localPosition = new Vector3(0, -100); // below the forbidden items, for the pad
        d.m_CheatButton = Btn(dt, "cheat", null, null, false);
        Btn(dt, "Back", "$21021", d.Back).Pad();

        var economics = (book.m_EconomicsPage = Page("economics", "$21018")).m_Content.transform;
        book.m_RentedApartments = L(economics, "rented");
        book.m_TotalMoney = L(economics, "total");
        var day = DayStatisticsTpl();
        book.m_DaysStatistics = List(economics, "days", day);
        book.m_DayStatisticsPrefab = day.gameObject;

        var reports = book.m_ReportResultsPage = Page("reports", "$21019");
        book.m_ReportResults = List(reports.m_Content.transform, "list", ReportResultTpl());
        book.m_ReportResultsButtonAnimator = Glow(reports);

        var bills = book.m_BillsPage = Page("bills", "$21020");
        book.m_Bills = List(bills.m_Content.transform, "list", BillTpl()).Grid();
        book.m_BillsButtonAnimator = Glow(bills);
        return book;
    }

    static InventoryWindow Inventory(Transform root, Toggle toggle)
    {
        var w = Common.Window<InventoryWindow>("inventory", root, true);
        Kit.On(w.GetComponent<CloseableWindow>().OnEscape, IsOn(toggle), false);
        Kit.On(w.GetComponent<CloseableWindow>().OnEscape, w.Show, false);
        Kit.On(toggle.onValueChanged, w.Show);
        w.InventoryToggle = toggle;
        w.FlyTarget = toggle.transform;
        w.m_WindowOutline = w.GetComponent<WindowOutline>();
        w.m_SelectEffect = Effect(w.gameObject);
        // The toggle follows the window when something else opens or closes it (the game's OnOffToggle).
        var a = w.m_Animator = Kit.Animator(w.gameObject, "visible:b");
        State(a, "hidden", 0, ScriptableObject.CreateInstance<OnOffToggle>());
        State(a, "shown", 0, ScriptableObject.CreateInstance<OnOffToggle>());
        Transition(a, "hidden", "shown", "visible");
        Transition(a, "shown", "hidden", "visible", false);
        w.m_ItemsList = List(w.transform, "items", InventoryItemTpl());
        w.m_ItemsList.gameObject.With<ScrollRect>(s => s.content = (RectTransform)w.m_ItemsList.transform).gameObject.With<MoveableScrollRect>(); // a given item is scrolled to
        w.Description = U(w.transform, "description", false).With<ItemDescription>(d =>
        {
            d.m_ItemName = Loc(d.transform, "name");
            d.m_Descr = Loc(d.transform, "description");
        });
        return w;
    }

    static PropsInventoryWindow PropsWindow(Transform root)
    {
        var w = Common.Window<PropsInventoryWindow>("props_inventory", root, false, x => x.Close);
        var t = w.transform;
        w.m_WindowOutline = w.GetComponent<WindowOutline>();
        w.m_SelectEffect = Effect(w.gameObject);
        w.m_Title = Loc(t, "title");
        w.m_ItemsList = List(t, "items", PropsItemTpl()).Grid();
        var d = w.m_Description = U(t, "description", false).With<PropsItemDescription>();
        var a = Kit.Animator(d.gameObject, "clicked");
        State(a, "idle");
        State(a, "clicked", 0.5f, OnClipEnd("OnAnimationFinish"));
        Transition(a, "idle", "clicked", "clicked");
        Transition(a, "clicked", "idle");
        d.m_ItemName = Loc(d.transform, "name");
        d.m_Descr = Loc(d.transform, "description");
        d.m_Info = L(d.transform, "info", "", false).gameObject;
        Kit.On(d.m_Info.With<HyperLink>().OnClick, d.OnInfoClick);
        d.TakeContainer = U(d.transform, "take");
        Btn(d.TakeContainer.transform, "Take", "$21028", d.OnTakeClick);
        d.StealContainer = U(d.transform, "steal");
        Btn(d.StealContainer.transform, "Steal", "$21029", d.OnTakeClick);
        d.TakeAllContainer = U(t, "take_all");
        Btn(d.TakeAllContainer.transform, "TakeAll", "$21027", w.TakeAll);
        Btn(t, "Close", "$20012", w.Close);
        return w;
    }

    static ShopWindow Shop(Transform root)
    {
        var w = Common.Window<ShopWindow>("shop", root, false, x => x.Close);
        var t = w.transform;
        w.gameObject.With<ToggleGroup>();
        w.m_WindowOutline = w.GetComponent<WindowOutline>();
        L(t, "title", "$21004");
        w.m_ItemsList = List(t, "items", null).Grid(100, 100);
        ((RectTransform)w.m_ItemsList.transform).sizeDelta = new Vector2(200, 200); // two cells a row
        w.m_CellPrefab = ShopCellTpl().gameObject;
        w.m_Preview = U(t, "preview").With<RawImage>();
        w.m_NameText = Loc(t, "name");
        w.m_DescriptionText = Loc(t, "description");
        Btn(t, "Close", "$20012", w.Close);
        return w;
    }

    static NpcShopWindow NpcShop(Transform root)
    {
        var w = Common.Window<NpcShopWindow>("npc_shop", root, false, x => x.Close);
        var t = w.transform;
        w.m_WindowOutline = w.GetComponent<WindowOutline>();
        w.m_Title = L(t, "title");
        w.m_Items = List(t, "items", SaleItemTpl()).Grid();
        w.m_NameText = Loc(t, "name");
        w.m_Descr = Loc(t, "description");
        Btn(t, "Close", "$20012", w.Close);
        return w;
    }

    static RentWindow Rent(Transform root)
    {
        var w = Common.Window<RentWindow>("rent", root, false, x => x.Close).Grid();
        var t = w.transform;
        w.m_WindowOutline = w.GetComponent<WindowOutline>();
        L(t, "title", "$21031");
        var ads = w.Ads = U(t, "ads").With<ValuesList>();
        ads.PreviousButton = Btn(ads.transform.Grid(50), "Previous", "<", null).Pad();
        ads.NextButton = Btn(ads.transform, "Next", ">", null).Pad();
        var item = U(U(ads.transform, "values").transform, "ad", false).With<RentWindowItem>();
        var npc = U(item.transform, "npc").With<NpcRentInfoView>(v =>
        {
            v.Photo = I(v.transform, "photo");
            v.Name = L(v.transform, "name");
            v.Job = L(v.transform, "job");
            v.About = L(v.transform, "about");
        });
        Private(item, "NpcAd", npc.gameObject);
        ads.ValuePrefab = item.gameObject;
        w.EmptyMessage = L(t, "empty", "$21033").gameObject;
        w.RentButton = Btn(t, "Rent", "$21032", w.OnRentButtonPressed);
        w.NormalTextColor = Color.white;
        w.DisabledTextColor = Color.gray;
        Btn(t, "Close", "$20012", w.Close).Pad();
        return w;
    }

    /// <summary>A worktable form's template: an inactive window under SceneGui, with its drop list and Send/Close.</summary>
    static T Form<T>(Transform root, string name, Component item) where T : Component
    {
        var w = Common.Window<T>(name, root, false);
        var t = w.transform;
        var type = typeof(T);
        type.GetField("m_WindowOutline").SetValue(w, w.GetComponent<WindowOutline>());
        type.GetField("m_SelectEffect").SetValue(w, Effect(w.gameObject));
        type.GetField("m_DropText").SetValue(w, L(t, "drop", "$21038").gameObject);
        type.GetField(type == typeof(CharacteristicsWindow) ? "m_InterestsList" : "m_ItemsList").SetValue(w, List(t, "evidence", item));
        type.GetField("m_SendButton").SetValue(w, Btn(t, "Send", "$21037", (UnityEngine.Events.UnityAction)System.Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction), w, "Send")).Pad());
        t.Grid();
        return w;
    }

    static RaportWindow Report(Transform root, Component item)
    {
        var w = Form<RaportWindow>(root, "report", item);
        var t = w.transform;
        w.tag = "Raport";
        Kit.On(w.GetComponent<CloseableWindow>().OnEscape, w.Close, false);
        Kit.On(Btn(t, "Close", "$20012", null).onClick, w.Close, false);
        w.m_Title = L(t, "title");
        w.m_Department = L(t, "department", "$577");
        w.m_NpcList = Drop(t, "npc", "$21039");
        w.m_ApartmentsList = Drop(t, "apartment", Flats(0));
        w.m_DirectivesList = Drop(t, "directive", "$21041");
        w.m_DatesList = Drop(t, "date", "$21042");
        return w;
    }

    static BlackmailWindow Blackmail(Transform root, Component item)
    {
        var w = Form<BlackmailWindow>(root, "blackmail", item);
        var t = w.transform;
        w.tag = "Blackmail";
        Kit.On(w.GetComponent<CloseableWindow>().OnEscape, w.Close, false);
        Kit.On(Btn(t, "Close", "$20012", null).onClick, w.Close, false);
        w.m_PlaceText = (LocalizedText)L(t, "place", "$21048");
        w.m_NpcList = Drop(t, "npc", "$21039");
        w.m_ApartmentsList = Drop(t, "apartment", Flats(1));
        w.m_DirectivesList = Drop(t, "directive", "$21041");
        w.m_DatesList = Drop(t, "date", "$21042");
        return w;
    }

    static CharacteristicsWindow Characteristics(Transform root, Component item)
    {
        var w = Form<CharacteristicsWindow>(root, "characteristics", item);
        var t = w.transform;
        w.tag = "Characteristics"; // a dossier interest the pad picks goes to the window of this tag
        Kit.On(w.GetComponent<CloseableWindow>().OnEscape, w.Close);
        Btn(t, "Close", "$20012", w.Close);
        w.m_Department = L(t, "department", "$578");
        w.m_NpcList = Drop(t, "npc", "$21039");
        w.m_ApartmentList = Drop(t, "apartment", Flats(1));
        w.m_FamilyList = Drop(t, "family", "$21043", "$21044");
        w.m_JobsList = Drop(t, "job", "$21045");
        var sex = U(t, "sex");
        var g = sex.With<ToggleGroup>(x => x.allowSwitchOff = true);
        w.m_Male = Kit.Toggle(sex.transform.Grid(50), "male", "$21046").Pad();
        w.m_Female = Kit.Toggle(sex.transform, "female", "$21047").Pad();
        w.m_Male.group = w.m_Female.group = g;
        w.m_AwardText = L(t, "award");
        return w;
    }

    static ExampleDialogueUI Dialogue(Transform root)
    {
        var go = U(root, "dialogue");
        var ui = go.With<ExampleDialogueUI>();
        go.With<DialogueRunner>(r => { r.dialogueUI = ui; r.variableStorage = go.With<VariableStorageBehaviour>(); });
        var c = (ui.DialogueContainer = U(go.transform, "container")).transform;
        ui.Back = c.gameObject.With<Image>();
        ui.BubbleLeft = I(c, "bubble_left");
        ui.LineTextLeft = L(ui.BubbleLeft.transform, "text");
        ui.AvatarLeft = U(c, "avatar_left").With<RawImage>();
        ui.ButtonLeft = Btn(U(c, "options_left").transform.Grid(), "option", "", null).Pad();
        ui.BubbleRight = I(c, "bubble_right");
        ui.LineTextRight = L(ui.BubbleRight.transform, "text");
        ui.AvatarRight = U(c, "avatar_right").With<RawImage>();
        ui.ButtonRight = Btn(U(c, "options_right").transform.Grid(), "option", "", null).Pad();
        ui.PlayerBubbleColor = new Color(0.85f, 0.9f, 1f);
        ui.UiLayerMask = 1 << 5;
        ui.bubbleFadeSpeed = 0.2f;
        return ui;
    }

    static AudioSource Source(Transform parent, string name, string clip) =>
        Kit.Go(name, parent).With<AudioSource>(a => { a.playOnAwake = false; a.clip = Kit.Asset<AudioClip>(clip); });

    static MusicPlayer Music()
    {
        var go = Kit.Go("MusicPlayer");
        go.With<AudioSource>(a => a.playOnAwake = false);
        return go.With<MusicPlayer>(m =>
        {
            m.TrackSnapshot = Kit.Asset<AudioMixerSnapshot>("MusicTrack");
            m.PoliceSnapshot = Kit.Asset<AudioMixerSnapshot>("MusicPolice");
            m.WarningSnapshot = Kit.Asset<AudioMixerSnapshot>("MusicWarning");
            m.TheEndSnapshot = Kit.Asset<AudioMixerSnapshot>("MusicTheEnd");
            m.MusicMaster = Kit.Asset<AudioMixerGroup>("MusicMaster");
            m.SoundMaster = Kit.Asset<AudioMixerGroup>("SoundMaster");
            m.TrackList = new[] { Kit.Asset<AudioClip>("music_track_1"), Kit.Asset<AudioClip>("music_track_2") };
            m.PoliceTrack = Source(go.transform, "police", "music_police");
            m.WarningTrack = Source(go.transform, "warning", "music_warning");
            m.AlarmTrack = Source(go.transform, "alarm", "music_alarm");
            m.TheEndTrack = Source(go.transform, "the_end", "music_the_end");
        });
    }

    /// <summary>The debug build's panels (a release build hides them, C shows and hides them): cheats, the log console, the selected NPC's stats and memory.</summary>
    static void Debugging(SceneGui gui, MusicPlayer music)
    {
        var cheats = U(gui.transform, "cheats").With<Cheats>(c => c.Music = music.gameObject);
        var ct = cheats.transform;
        gui.m_Cheats = cheats.gameObject;
        Btn(ct, "money", "+$", cheats.AddMoney);
        Btn(ct, "state_points", "+SP", cheats.AddStatePoints);
        Btn(ct, "bomb", "bomb", cheats.AddBomb);
        Kit.Toggle(ct, "fog", "fog", cheats.OnFogWar, true);
        Kit.Toggle(ct, "basement", "basement", cheats.OnBasementLock);
        Kit.Toggle(ct, "music", "music", cheats.OnMusic, true);

        var debug = gui.m_Debug = I(gui.transform, "debug").gameObject;
        debug.With<MemoryUi>();
        debug.With<DebugConsole>(c =>
        {
            var scroll = c.Scroll = U(debug.transform, "scroll").With<ScrollRect>();
            scroll.content = (RectTransform)U(scroll.transform, "lines").transform;
            c.TextElement = L(scroll.content, "line", "", false);
        });
        U(debug.transform, "selection").With<DebugSelectionController>(s =>
        {
            var t = s.transform;
            s.Name = L(t, "name"); s.Type = L(t, "type"); s.Job = Loc(t, "job"); // Job.Name is a "$" key
            s.MoodValue = L(t, "mood"); s.PatriotValue = L(t, "patriotism"); s.LoyaltyValue = L(t, "loyalty");
            s.Event = L(t, "action"); s.Target = L(t, "target");
        });
    }

    /// <summary>The icons over the world: NPCs' bubbles, quest givers' icons and off-screen pointers, names on hover.</summary>
    static IconsLayer Icons()
    {
        var canvas = Kit.Canvas("IconsLayer", null, 1);
        var t = canvas.transform;
        var holder = U(t, "templates", false).transform;
        return canvas.gameObject.With<IconsLayer>(l =>
        {
            l.Bubbles = BubblesTpl(holder);
            var giver = I(holder, "QuestGiverIcon");
            giver.gameObject.With<QuestGiverIcon>();
            l.QuestGiverIcon = giver.rectTransform;
            l.Pointer = I(holder, "Pointer");
            I(l.Pointer.transform, "arrow");
            l.NpcName = L(t, "npc_name", "", false).gameObject;
            l.Center = (RectTransform)U(t, "center").transform;
            l.BorderOffset = new RectOffset { left = 40, right = 40, top = 40, bottom = 40 };
        });
    }

    /// <summary>The mailbox's window, built under the mailbox's world object (the player opens it from there).</summary>
    static MailboxWindow Mailbox(Transform parent)
    {
        var go = Kit.Canvas("mailbox_window", parent, 5).gameObject;
        go.SetActive(false);
        go.With<UniqueId>(u => u.UID = "mailbox_window");
        var cw = go.With<CloseableWindow>();
        go.With<WindowOutline>();
        var w = go.With<MailboxWindow>();
        Kit.On(cw.OnEscape, w.Close);
        var t = w.transform;
        w.m_WindowOutline = w.GetComponent<WindowOutline>();
        w.NewspaperSpritesPath = "Newspapers";
        w.NewspaperImage = I(t, "newspaper");
        w.NewspaperImage.sprite = Resources.Load<Sprite>("Newspapers/newspaper_0");
        w.Pages = Enumerable.Range(0, 3).Select(i =>
        {
            var page = Btn(t, "page" + i, null, null).gameObject;
            var p = page.With<MailboxPage>();
            p.Content = U(page.transform, "content");
            p.Face = U(p.Content.transform, "face");
            p.Back = U(p.Content.transform, "back", false);
            // The letter's texts come from a quest's callback, once: each keeps its text in the saves.
            LocalizedText Saved(GameObject side, string name) => U(side.transform, name).With<UniqueId>(u => u.UID = $"mail_page{i}_{side.name}_{name}").gameObject.With<SaveLoadText>().GetComponent<LocalizedText>();
            p.FaceTitle = Saved(p.Face, "title");
            p.FaceText = Saved(p.Face, "text");
            p.BackTitle = Saved(p.Back, "title");
            p.BackText = Saved(p.Back, "text");
            return page;
        }).ToArray();
        Private(w, "m_NoMansSpyButton", Btn(t, "no_mans_spy", null, null, false));
        Btn(t, "Left", "<", w.Left);
        Btn(t, "Right", ">", w.Right);
        Btn(t, "Close", "$20012", w.Close);
        return w;
    }
}
