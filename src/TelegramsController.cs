/*
 * Daily telegram dialog: Init hooks ShowNext to the start of each day, and each day shows that
 * day's telegram, pauses time, adds its money demand to a running debt and offers item toggles.
 * Answer unpauses, pays the debt if its toggle is on and hands over the checked items. It shows
 * the game-over window when the win item is given or when the day count reaches the number of
 * telegrams.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Telegram : BalanceObject
{
    public string Id;
    public string MainText;
    public string ThanksText;
    public string TroubleText;
    public int Money;
    public InventoryItemBase[] Items;
}

public class TelegramsController : MonoBehaviour
{
    public string Unit;
    public Text MainText;
    public Toggle MoneySample;
    public Toggle ItemSample;
    public InventoryItem WinItem;
    public GameOverWindow GameOver;

    public Telegram[] Telegrams;

    /// <summary>
    /// Outstanding amount carried across days; Answer resets it only when it is paid.
    /// </summary>
    int m_Money;
    /// <summary>
    /// Item toggles accumulate across days; a handed-over toggle is hidden but stays in the
    /// dictionary.
    /// </summary>
    Dictionary<Toggle, InventoryItemBase> Items = new Dictionary<Toggle, InventoryItemBase>();

    public void Init()
    {
        ItemSample.gameObject.SetActive(false);
        TimeManager.instance.DayStartedEvent += ShowNext;
        gameObject.SetActive(false);
    }

    void Update()
    {}

    public void Answer()
    {
        gameObject.SetActive(false);
        TimeManager.instance.Pause(false);
        if (MoneySample.isOn)
        {
            Funds.instance.AddMoney(-m_Money);
            m_Money = 0;
        }
        foreach (var pair in Items)
        {
            if (pair.Key.isOn)
            {
                pair.Key.gameObject.SetActive(false);
                pair.Key.isOn = false;
                Player.instance.inventory.Remove(pair.Value, false);
                // Items are matched to WinItem by name; giving it ends the game at once and skips
                // the last-day check.
                if (pair.Value.name.Equals(WinItem.name))
                {
                    GameOver.Show("$750");
                    return;
                }
            }
        }
        if (TimeManager.instance.day >= Telegrams.Length)
        {
            GameOver.Show("$749");
        }
    }

    public void ShowNext(int day)
    {
        gameObject.SetActive(true);
        TimeManager.instance.Pause(true);
        // Day 1 shows Telegrams[0], so the day must not exceed Telegrams.Length.
        var telegram = Telegrams[day - 1];
        MainText.text = LC.T(telegram.MainText, false) +
            (m_Money <= 0 ? LC.T(telegram.ThanksText, false) : LC.T(telegram.TroubleText, false));

        m_Money += telegram.Money;
        MoneySample.transform.Find("Label").GetComponent<Text>().text =
            m_Money.ToString() + Unit;
        MoneySample.isOn = false;
        // The debt is payable only when funds strictly exceed it, and the toggle is hidden when
        // nothing is owed.
        MoneySample.interactable = Funds.instance.money > m_Money;
        MoneySample.gameObject.SetActive(m_Money > 0);

        foreach (var item in telegram.Items)
        {
            var toggle = Instantiate(ItemSample);
            toggle.transform.Find("Image").GetComponent<Image>().sprite = item.icon;
            toggle.transform.Find("Label").GetComponent<Text>().text = LC.T(item.Name, false);
            toggle.transform.SetParent(ItemSample.transform.parent);
            toggle.transform.localScale = Vector3.one;
            toggle.gameObject.SetActive(true);
            Items.Add(toggle, item);
        }

        // Every toggle is rechecked each day: unowned items cannot be ticked and show their
        // "enable" child.
        foreach (var pair in Items)
        {
            bool owned = Player.instance.inventory.Find(pair.Value.name) != null;
            pair.Key.interactable = owned;
            pair.Key.transform.Find("enable").gameObject.SetActive(!owned);
        }
    }
}
