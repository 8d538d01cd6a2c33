/*
 * Fills one day-statistics row from Funds, showing profit, costs and totals in money and in the SP
 * and StatePoints figures, each through its own DayStatisticsText.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DayStatisticsView : MonoBehaviour
{
    public Text m_Title;

    public DayStatisticsText m_ProfitMoney;
    public DayStatisticsText m_ProfitState;

    public DayStatisticsText m_CostsMoney;
    public DayStatisticsText m_CostsState;

    public DayStatisticsText m_TotalMoney;
    public DayStatisticsText m_TotalState;

    public void Init(DateTime? day, Funds funds)
    {
        // With a day, the day number and month name are formatted into the LC.T(399) pattern;
        // without one, a fixed title is used.
        m_Title.text = day.HasValue ? string.Format(LC.T(399), day.Value.Day + " " + Misc.MonthToString(day.Value.Month)) : LC.T("DayStatisticsTitle");

        // A null day gives the live view, where every text refreshes each frame; a given day fixes
        // the values at Init. None of the texts gets tooltip values.
        m_ProfitMoney.Init(() => funds.dailyProfitMoney.ToString(), null, day == null);

        m_CostsMoney.Init(() => funds.dailyCostsMoney.ToString(), null, day == null);
        
        m_ProfitState.Init(() => funds.dailyProfitSP.ToString(), null, day == null);

        m_CostsState.Init(() => funds.dailyCostsSP.ToString(), null, day == null);
        
        m_TotalMoney.Init(() => funds.Money.ToString(), null, day == null);
        
        m_TotalState.Init(() => funds.StatePoints.ToString(), null, day == null);
    }
}
