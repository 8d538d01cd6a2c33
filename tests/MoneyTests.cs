// The game clock, money and bills, played from a new game through the HUD, the shop and the Book.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class MoneyTests : Play
{
    static TimeManager Clock => TimeManager.instance;
    static Funds F => Funds.instance;
    static Quest Quest(string name) => QuestManager.instance.GetComponentsInChildren<Quest>(true).First(q => q.stateName == name);
    // SceneGui turns the hand a full circle each 12 hours, counter-clockwise from 12 o'clock.
    static float HandAt(DateTime t) => Mathf.Repeat(-(t.Hour % 12 + t.Minute / 60f) * 30f, 360f);
    const string Buy = "click SceneGui/shop/items/ShopCell(Clone)/buy"; // the first cell: a spy camera for $50
    const string PayInBook = "click SceneGui/book/pages/bills/content/list/BillView(Clone)/Pay";

    [Fact]
    public void TheClockRunsDaysThatThePauseStopsAndTheSpeedUpHastens()
    {
        NewGame();
        int completed = 0;
        Clock.DayCompleteEvent += d => completed = d;
        Assert.Equal((1, true), (Clock.day, Clock.dayNow));
        Assert.Equal("SceneGui/hud/date: 1 January\n", Run("show SceneGui/hud/date"));
        Assert.Equal(HandAt(Clock.DateTime), SceneGui.instance.m_ClockArrow.localEulerAngles.z, 1.0);

        Run("click SceneGui/hud/pause", "wait 1");
        var stopped = Clock.DateTime;
        var hand = SceneGui.instance.m_ClockArrow.localEulerAngles.z;
        Run("wait 4");
        Assert.Equal((stopped, hand), (Clock.DateTime, SceneGui.instance.m_ClockArrow.localEulerAngles.z));
        Run("click SceneGui/hud/pause", "wait 3");
        Assert.InRange((Clock.DateTime - stopped).TotalMinutes, 23, 25); // 3 s of a 3-minute day
        Assert.Equal(HandAt(Clock.DateTime), SceneGui.instance.m_ClockArrow.localEulerAngles.z, 1.0);
        // Speeding up while paused lifts the pause.
        Run("click SceneGui/hud/pause", "click SceneGui/hud/speed_up");
        Assert.False(SceneGui.instance.m_PauseButton.isOn);
        var fast = Clock.DateTime;
        Run("wait 3");
        Assert.InRange((Clock.DateTime - fast).TotalMinutes, 235, 245); // ten times faster

        // The evening: the day ends at 22:00, night falls at sundown; the morning starts day 2.
        Run("wait " + (22 - Clock.DateTime.TimeOfDay.TotalHours + 0.5) * 0.75);
        Assert.Equal((1, false, 1), (Clock.day, Clock.dayNow, completed));
        Assert.False(SceneGui.instance.m_ClockAnimator.GetBool("day"));
        Assert.False(UnityEngine.Object.FindObjectOfType<NightController>().m_Animator.GetBool("day"));
        Assert.False(Quest("first_day").complete);
        Run("wait 6.5");
        Assert.Equal((2, true), (Clock.day, Clock.dayNow));
        Assert.Equal("SceneGui/hud/date: 2 January\n", Run("show SceneGui/hud/date"));
        Assert.True(SceneGui.instance.m_ClockAnimator.GetBool("day"));
        // Level raised BeginDayCondition: the day's quest is done and paid.
        Assert.True(Quest("first_day").complete);
        Assert.Equal(1050, F.money);
        NoErrors();
    }

    [Fact]
    public void PurchasesAndRewardsChangeTheMoneyTheHudShowsAndTheDaysCounts()
    {
        const string Day = "SceneGui/book/pages/economics/content/days/DayStatisticsView(Clone)/";
        NewGame();
        Assert.Contains("money/value: 1000\n", Run("show SceneGui/hud"));
        Assert.Contains(Day + "costs_money: 0\n", Run("click SceneGui/hud/money", "wait 1", "show " + Day)); // the money counter opens the Book's economy page
        Run("click SceneGui/hud/shop", "wait 1", Buy, "wait 3");
        var hud = Run("show SceneGui/hud");
        Assert.Contains("money/remove: -50\n", hud);
        Assert.Contains("money/value: 950\n", hud);
        Assert.Contains("state_points/value: 300\n", hud);
        Assert.Equal((950, 0, 50), (F.money, F.dailyProfitMoney, F.dailyCostsMoney));
        Run("click SceneGui/shop/Close", "click SceneGui/hud/money"); // the money counter opens the Book's economy page
        var economy = Run("show SceneGui/book/pages/economics");
        Assert.Contains("total: Money: $950\n", economy);
        Assert.Contains(Day + "costs_money: 50\n" + Day + "costs_state_points: 0\n" + Day + "profit_money: 0\n" + Day + "profit_state_points: 0\n", economy); // today's, as it goes
        Assert.Contains(Day + "total_money: 950\n", economy);

        // The next morning the day's quest pays; yesterday's costs are gone from the day's count.
        Run("click SceneGui/hud/speed_up", "wait 18.5");
        Assert.Equal(2, Clock.day);
        Assert.Equal((1000, 50, 0), (F.money, F.dailyProfitMoney, F.dailyCostsMoney));
        Assert.Contains("money/add: 50\n", Run("show SceneGui/hud"));
        Assert.Contains("total: Money: $1000\n", Run("show SceneGui/book/pages/economics"));
        NoErrors();
    }

    [Fact]
    public void StatePointsStopAtZeroAndTheHudShowsTheRealDrop()
    {
        NewGame();
        int change = 0;
        F.ChangeStatePointsEvent += d => change = d;
        F.AddDialogueSP(-500); // a dialogue's <<state_points -500>>
        Assert.Equal((0, -300), (F.statePoints, change));
        Run("wait 3");
        var hud = Run("show SceneGui/hud/state_points");
        Assert.Contains("remove: -300\n", hud);
        Assert.Contains("value: 0\n", hud);
        change = 0;
        F.AddQuestSP(-10);
        Assert.Equal((0, 0), (F.statePoints, change));
    }

    [Fact]
    public void PayingABillWithTooLittleMoneyFiresThePlayerTheNoticeShakesThePadAndClosingItEndsInArrest()
    {
        NewGame();
        Run("pad connect Xbox One Controller");
        Run("click SceneGui/hud/shop", "wait 1");
        Run(Enumerable.Repeat(Buy, 21).ToArray()); // the 21st finds too little money and buys nothing
        Assert.Equal(0, F.money);
        Assert.Equal(20, Player.instance.inventory.Find("camera_lvl0").count);
        Run("click SceneGui/shop/Close", "click SceneGui/book/pages/bills/tab", PayInBook, "wait 1");
        Assert.Equal(-100, F.money);
        Assert.Empty(BillChecker.instance.bills.Cast<object>());
        Assert.Equal("OverlappingWindows/Fired/Message: You are fired: your debts are too high.\nOverlappingWindows/Fired/Ok/Text: OK\npad vibration: 1\n", Run("show OverlappingWindows/Fired"));
        Assert.True(Clock.paused);
        Run("click OverlappingWindows/Fired/Ok", "wait 3");
        Assert.Equal("FinalComics", Scene);
        Assert.True(GameObject.Find("EndGameSequence").GetComponent<Animator>().GetBool("Arrest"));
    }

    [Fact]
    public void ABillFromTheFirstQuestIsListedInTheBookAndPaidThere()
    {
        NewGame();
        // The popup queue reaches the bill's notice after the directive's and the quests'; clicking it opens the bills page.
        for (int i = 0; i < 20 && !Run("show SceneGui/popup").Contains("You have a new bill."); i++) Run("click SceneGui/popup", "wait 1.5");
        Run("click SceneGui/popup", "wait 1");
        var page = Run("show SceneGui/book/pages/bills");
        Assert.Contains("BillView(Clone)/description: Rent for the landlord's flat\n", page);
        Assert.Contains("BillView(Clone)/money: $ 100\n", page);
        Assert.Contains("BillView(Clone)/timer/hours: 24\n", page);
        Run("wait 8"); // an hour of game time
        Assert.Contains("BillView(Clone)/timer/hours: 23\n", Run("show SceneGui/book/pages/bills"));
        Run(PayInBook, "wait 1");
        Assert.Equal(900, F.money);
        Assert.Empty(BillChecker.instance.bills.Cast<object>());
        Assert.DoesNotContain("BillView", Run("show SceneGui/book/pages/bills"));
        NoErrors();
    }

    [Fact]
    public void AnOverdueBillOpensTheBillWindowWhichHoldsTheClockUntilPaid()
    {
        NewGame();
        Run("click SceneGui/hud/speed_up", "wait 18.5");
        Assert.Equal("SceneGui/bill/Money: 100\nSceneGui/bill/Pay/Text: Pay\nSceneGui/bill/Reason: Rent for the landlord's flat\n" +
            "SceneGui/bill/Receiver: Receiver: Ministry of Order\nSceneGui/bill/Title: Bill\n", Run("show SceneGui/bill"));
        var stopped = Clock.DateTime;
        Run("press Escape", "click SceneGui/hud/pause", "wait 2"); // Esc does not close a bill
        Assert.Contains("SceneGui/bill/Money: 100\n", Run("show SceneGui/bill"));
        Assert.Equal(stopped, Clock.DateTime);
        Run("click SceneGui/bill/Pay", "wait 2");
        Assert.Equal(950, F.money); // 1000, the day's reward of 50, the bill's 100
        Assert.Equal(stopped, Clock.DateTime); // the pause toggle still holds it
        Run("click SceneGui/hud/pause", "wait 1");
        Assert.True(Clock.DateTime > stopped);
        Assert.Empty(BillChecker.instance.bills.Cast<object>());
        NoErrors();
    }

    [Fact]
    public void BillsDueTogetherAreSummedInOneWindowAndChargedOnce()
    {
        NewGame();
        BillChecker.instance.AddBill(30, "$25003", 3600); // as BillForPlayer does, due within the hour
        BillChecker.instance.AddBill(20, "$25003", 3600);
        Run("wait 8");
        Assert.Contains("SceneGui/bill/Money: 50\n", Run("show SceneGui/bill"));
        Assert.True(Clock.paused);
        Run("click SceneGui/bill/Pay", "wait 1");
        Assert.Equal(950, F.money);
        Assert.False(Clock.paused);
        Assert.Single(BillChecker.instance.bills.Cast<object>()); // the quest's bill is not due yet
    }

    [Fact]
    public void AMoneyConditionWaitsForTheSumItAsks()
    {
        NewGame();
        QuestManager.instance.InvokeCondition<AnswerPhoneCondition>();
        Run("wait 1");
        QuestManager.instance.InvokeCondition<DialogueCondition>("order_family"); // the phone's order, as <<quest order_family>>
        Run("wait 1");
        var family = Quest("order_family");
        Assert.True(family.active);
        Assert.Contains("Money: 1000/1500", Run("show SceneGui/book/pages/quests"));
        F.AddMoney(400);
        Assert.False(family.complete);
        F.AddMoney(100);
        Assert.True(family.complete);
        Assert.Equal(0, F.money); // the debt, 1500, is paid at once
    }
}
