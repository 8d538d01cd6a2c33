/*
 * Singleton that keeps the player's money and state points and a per-day ledger of where they came
 * from and went. Start seeds both balances from chapter-dependent GameSettings values, shows them
 * in SceneGui and hooks ResetDailyValues to the start of each day. Each Add method changes a
 * balance through its private setter, which raises the change event. It then files the amount in
 * an award bucket when non-negative, or a penalty bucket when negative. Penalty and purchase
 * buckets therefore hold negative totals, which the cost properties negate. Save and load push and
 * pull every field in one fixed queue order.
 */
using System;
using System.Collections.Generic;

public class Funds : BehaviourSingleton<Funds>, SaveLoadHandler
{
    #region Events

    /// <summary>
    /// Starting with an empty delegate lets the setters raise these events without a null check.
    /// </summary>
    public event Action<int> ChangeMoneyEvent = delegate { };
    public event Action<int> ChangeStatePointsEvent = delegate { };

    #endregion

    #region PublicData

    /// <summary>
    /// Ежедневный доход от квестов + ежедневный доход от диалогов + ежедневный доход от продажи NPC
    /// + ежедневная прибыль от верного рапорта + ежедневная прибыль от верной характеристики
    /// + ежедневная выплата за шантаж.
    /// </summary>
    public int dailyProfitMoney =>
        m_DailyQuestsAward + m_DailyDialoguesAward + m_DailySalesNpc + m_DailyCharacteristicsAward +
        m_DailyReportsAward + m_DailyBlackmailAward;

    /// <summary>
    /// Ежедневный доход за квесты + ежедневный доход за диалоги + ежедневный доход за досье
    /// </summary>
    public int dailyProfitSP => m_DailyQuestsAwardSP + m_DailyDialoguesAwardSP + m_DailyDossierAwardSP;

    /// <summary>
    /// Ежедневный расход за ремонт квартиры(-1) + штрафы за провал квесты (-1) + штрафы от диалогов
    /// + оплата за покупки в магазине + цена покупки NPC предметов + штрафы за неверные
    /// Характеристики и рапорты.
    /// </summary>
    public int dailyCostsMoney => -(m_DailyApartmentsRepairs + m_DailyQuestsPenalties + m_DailyDialoguesPenalties +
                                    m_DailyPurchases + m_DailyPurchasesNpc + m_DailyCharacteristicsPenalty +
                                    m_DailyReportsPenalty);

    /// <summary>
    /// Ежедневный расход: штрафы от квестов + штрафы от диалогов + оплата за покупки в магазине
    /// </summary>
    public int dailyCostsSP => -(m_DailyQuestsPenaltiesSP + m_DailyDialoguesPenaltiesSP + m_DailyPurchasesSP);

    /// <summary>
    /// Reads the field directly, like the money getter, and raises nothing.
    /// </summary>
    public int Money => m_Money;

    public int StatePoints => m_StatePoints;

    #endregion

    #region Privates

    private int m_Money;
    private bool m_PlayerWarned;
    private int m_StatePoints;

    //Список ежедневных событий: 
    private int m_DailyQuestsAward;
    /// <summary>
    /// Holds a negative sum: quest penalties of -50 and -30 leave -80 here, which dailyCostsMoney
    /// turns into +80 of the day's costs.
    /// </summary>
    private int m_DailyQuestsPenalties;
    private int m_DailyQuestsAwardSP;
    private int m_DailyQuestsPenaltiesSP;
    private int m_DailyDialoguesAward;
    private int m_DailyDialoguesPenalties;
    private int m_DailyDialoguesAwardSP;
    private int m_DailyDialoguesPenaltiesSP;
    private int m_DailySalesNpc;
    /// <summary>
    /// AddNpcSaleMoney stores negative values here, so the total is zero or below.
    /// </summary>
    private int m_DailyPurchasesNpc; //Кол-во необходимых монет на покупки у NPC.
    private int m_DailyReportsAward;
    private int m_DailyReportsPenalty;
    private int m_DailyCharacteristicsAward;
    private int m_DailyCharacteristicsPenalty;
    private int m_DailyBlackmailAward;
    private int m_DailyDossierAwardSP;
    /// <summary>
    /// BuyFurniture subtracts each price here, so after buying a 200 item this reads -200.
    /// </summary>
    private int m_DailyPurchases; //Кол-во монет, которые ушли на покупки. 
    private int m_DailyPurchasesSP; //Кол-во очков, которые ушли на покупки. 
    /// <summary>
    /// Only BuyRepair changes this, subtracting the repair price when the purchase succeeds.
    /// </summary>
    private int m_DailyApartmentsRepairs; //Необходимая сумма денег на ремонт квартиры.

    #endregion

    #region GameCallbacks

    private void Awake()
    {
        // Registers with the save manager when the object wakes, ahead of its own Start.
        SaveLoadManager.Handle(this);
    }

    private void Start()
    {
        m_Money = GameSettings.instance.InitalMoney;
        m_StatePoints = GameSettings.instance.InitialStatePoints;

        SceneGui.instance.UpdateFunds(m_Money, m_StatePoints);
        // The lambda ignores the day number it receives; the subscription is kept for the object's
        // lifetime.
        TimeManager.instance.DayStartedEvent += day => ResetDailyValues();
    }

    #endregion

    /// <summary>
    /// Zeroes every daily bucket and leaves the money and state point balances untouched.
    /// </summary>
    public void ResetDailyValues()
    {
        m_DailyQuestsAward = m_DailyQuestsPenalties = 0;
        m_DailyQuestsAwardSP = m_DailyQuestsPenaltiesSP = 0;

        m_DailyDialoguesAward = m_DailyDialoguesPenalties = 0;
        m_DailyDialoguesAwardSP = m_DailyDialoguesPenaltiesSP = 0;

        m_DailySalesNpc = m_DailyPurchasesNpc = 0;

        m_DailyReportsAward = m_DailyReportsPenalty = 0;
        m_DailyCharacteristicsAward = m_DailyCharacteristicsPenalty = 0;

        m_DailyBlackmailAward = 0;

        m_DailyDossierAwardSP = 0;

        m_DailyPurchases = m_DailyPurchasesSP = 0;

        m_DailyApartmentsRepairs = 0;
    }

    #region Logic

    /// <summary>
    /// The setter works out the change before storing the new value. It raises ChangeMoneyEvent
    /// only when the change is non-zero, opens FiredWindow whenever the balance is below zero, and
    /// always passes the change, zero included, to MoneyCondition. For example, going from 100 to
    /// 70 raises the event with -30.
    /// </summary>
    public int money
    {
        get { return m_Money; }
        private set
        {
            var change = value - m_Money;
            m_Money = value;

            if (change != 0)
                ChangeMoneyEvent(change);

            if (m_Money < 0)
                FiredWindow.Show(233);

            QuestManager.instance.InvokeCondition<MoneyCondition>(change);
        }
    }

    public int statePoints
    {
        get { return m_StatePoints; }
        private set
        {
            // Clamps the balance at zero. With 50 points, setting -20 gives a change of -50 and a
            // new balance of 0.
            var change = (value >= 0 ? value : 0) - m_StatePoints;
            m_StatePoints += change;

            if (change != 0)
                ChangeStatePointsEvent(change);
        }
    }

    /// <summary>
    /// A price equal to the balance counts as affordable; any currency other than Money is checked
    /// against state points.
    /// </summary>
    public bool CanBuy(int price, InventoryItemBase.CurrencyInShop _currency = InventoryItemBase.CurrencyInShop.Money)
    {
        return _currency == InventoryItemBase.CurrencyInShop.Money ? price <= money : price <= statePoints;
    }

    //провалили квест - получаем меньше, выполнили - больше
    public void AddQuestMoney(int value)
    {
        // A value of 0 counts as an award and changes nothing.
        money += value;

        if (value >= 0) m_DailyQuestsAward += value;
        else m_DailyQuestsPenalties += value;
    }

    public void AddQuestSP(int value)
    {
        // The bucket records the value passed in, even when the zero clamp in statePoints removes
        // less than that.
        statePoints += value;

        if (value >= 0) m_DailyQuestsAwardSP += value;
        else m_DailyQuestsPenaltiesSP += value;
    }

    //Награда или штраф от выбора в диалоге
    public void AddDialogueMoney(int value)
    {
        money += value;

        if (value >= 0) m_DailyDialoguesAward += value;
        else m_DailyDialoguesPenalties += value;
    }

    public void AddDialogueSP(int value)
    {
        statePoints += value;

        if (value >= 0) m_DailyDialoguesAwardSP += value;
        else m_DailyDialoguesPenaltiesSP += value;
    }

    //Получение денег, когда покупаем что-то у NPC
    public void AddNpcSaleMoney(int value)
    {
        // Positive values count as sales income; negative values count as NPC purchases.
        money += value;

        if (value >= 0) m_DailySalesNpc += value;
        else m_DailyPurchasesNpc += value;
    }

    public void AddReportMoney(int value)
    {
        money += value;
        if (value >= 0) m_DailyReportsAward += value;
        else m_DailyReportsPenalty += value;
    }

    public void AddCharacteristicMoney(int value)
    {
        money += value;
        if (value >= 0) m_DailyCharacteristicsAward += value;
        else m_DailyCharacteristicsPenalty += value;
    }

    public void AddBlackmailMoney(int value)
    {
        // There is no sign split here, so a negative value lowers the blackmail award total.
        money += value;
        m_DailyBlackmailAward += value;
    }

    public void AddDossierSP(int value)
    {
        statePoints += value;
        // As with blackmail, the value goes into the dossier total whatever its sign.
        m_DailyDossierAwardSP += value;
    }

    public void AddMoney(int val)
    {
        // Changes the balance without touching any daily bucket, so the amount never shows in the
        // daily profit or cost figures.
        money += val;
    }

    public void AddStatePoints(int _value)
    {
        statePoints += _value;
    }

    public void BuyFurniture(int value, string furnitureName, InventoryItemBase.CurrencyInShop _currency = InventoryItemBase.CurrencyInShop.Money)
    {
        // The purchase is recorded in the money or state point purchase bucket only when Buy
        // succeeded.
        Buy(value, purchased =>
        {
            if (purchased)
            {
                switch (_currency)
                {
                    case InventoryItemBase.CurrencyInShop.Money: m_DailyPurchases -= value; break;
                    case InventoryItemBase.CurrencyInShop.StatePoints: m_DailyPurchasesSP -= value; break;
                }
            }
        }, _currency);
    }

    public void BuyRepair(int value, int apartment, Action<bool> buyCallback)
    {
        // Repairs are always paid in money, and buyCallback is called with the result whether or
        // not the purchase went through.
        Buy(value, purchased =>
        {
            if (purchased) m_DailyApartmentsRepairs -= value;
            buyCallback(purchased);
        }, InventoryItemBase.CurrencyInShop.Money);
    }

    /// <summary>
    /// Deducts through the setters, so change events and quest conditions fire. When the price is
    /// not affordable, it returns false and leaves both balances unchanged.
    /// </summary>
    private bool Buy(int price, InventoryItemBase.CurrencyInShop _currency = InventoryItemBase.CurrencyInShop.Money)
    {
        var boughtSomething = false;

        if (CanBuy(price, _currency))
        {
            if (_currency == InventoryItemBase.CurrencyInShop.Money) money -= price;
            else statePoints -= price;

            boughtSomething = true;
        }

        return boughtSomething;
    }

    public void FightPenalty(int healthCost)
    {
    }

    private void Buy(int price, Action<bool> buyCallback, InventoryItemBase.CurrencyInShop _currency = InventoryItemBase.CurrencyInShop.Money)
    {
        // The callback runs at once, on the same call, with the result of the purchase.
        buyCallback(Buy(price, _currency));
    }

    #endregion

    #region SaveLoad

    void SaveLoadHandler.OnSave(Queue<object> data)
    {
        // Writes 22 values. OnLoad must read them back in exactly this order, so a new field needs
        // the same position in both methods.
        data.Enqueue(m_Money);
        data.Enqueue(m_PlayerWarned);
        data.Enqueue(m_StatePoints);

        data.Enqueue(m_DailyQuestsAward);
        data.Enqueue(m_DailyQuestsPenalties);
        data.Enqueue(m_DailyQuestsAwardSP);
        data.Enqueue(m_DailyQuestsPenaltiesSP);

        data.Enqueue(m_DailyDialoguesAward);
        data.Enqueue(m_DailyDialoguesPenalties);
        data.Enqueue(m_DailyDialoguesAwardSP);
        data.Enqueue(m_DailyDialoguesPenaltiesSP);

        data.Enqueue(m_DailySalesNpc);
        data.Enqueue(m_DailyPurchasesNpc);

        data.Enqueue(m_DailyReportsAward);
        data.Enqueue(m_DailyReportsPenalty);
        data.Enqueue(m_DailyCharacteristicsAward);
        data.Enqueue(m_DailyCharacteristicsPenalty);

        data.Enqueue(m_DailyBlackmailAward);

        data.Enqueue(m_DailyDossierAwardSP);

        data.Enqueue(m_DailyPurchases);
        data.Enqueue(m_DailyPurchasesSP);

        data.Enqueue(m_DailyApartmentsRepairs);
    }

    void SaveLoadHandler.OnLoad(Queue<object> data)
    {
        // Each value is unboxed from object, so a queue out of step with OnSave throws
        // InvalidCastException.
        m_Money = (int) data.Dequeue();
        m_PlayerWarned = (bool) data.Dequeue();
        m_StatePoints = (int) data.Dequeue();

        m_DailyQuestsAward = (int) data.Dequeue();
        m_DailyQuestsPenalties = (int) data.Dequeue();
        m_DailyQuestsAwardSP = (int) data.Dequeue();
        m_DailyQuestsPenaltiesSP = (int) data.Dequeue();

        m_DailyDialoguesAward = (int) data.Dequeue();
        m_DailyDialoguesPenalties = (int) data.Dequeue();
        m_DailyDialoguesAwardSP = (int) data.Dequeue();
        m_DailyDialoguesPenaltiesSP = (int) data.Dequeue();

        m_DailySalesNpc = (int) data.Dequeue();
        m_DailyPurchasesNpc = (int) data.Dequeue();

        m_DailyReportsAward = (int) data.Dequeue();
        m_DailyReportsPenalty = (int) data.Dequeue();

        m_DailyCharacteristicsAward = (int) data.Dequeue();
        m_DailyCharacteristicsPenalty = (int) data.Dequeue();

        m_DailyBlackmailAward = (int) data.Dequeue();

        m_DailyDossierAwardSP = (int) data.Dequeue();

        m_DailyPurchases = (int) data.Dequeue();
        m_DailyPurchasesSP = (int) data.Dequeue();

        m_DailyApartmentsRepairs = (int) data.Dequeue();

        SceneGui.instance.UpdateFunds(m_Money, m_StatePoints);
        // Assigning the loaded value to itself gives a change of 0, so no money event is raised,
        // but the negative-balance check and MoneyCondition still run.
        money = m_Money;
    }

    string SaveLoadHandler.HandlerID()
    {
        // The handler is identified by the unique ID that SaveLoadManager derives from this game
        // object.
        return SaveLoadManager.GetUID(gameObject);
    }

    #endregion
}
