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

    public void Init(DateTime? day, Funds s)
    {
        m_Title.text = day.HasValue ? string.Format(LC.T(399), day.Value.Day + " " + Misc.MonthToString(day.Value.Month)) : LC.T("DayStatisticsTitle");

        m_ProfitMoney.Init(() => s.dailyProfitMoney.ToString(), null, day == null);

        m_CostsMoney.Init(() => s.dailyCostsMoney.ToString(), null, day == null);
        
        m_ProfitState.Init(() => s.dailyProfitSP.ToString(), null, day == null);

        m_CostsState.Init(() => s.dailyCostsSP.ToString(), null, day == null);
        
        m_TotalMoney.Init(() => s.Money.ToString(), null, day == null);
        
        m_TotalState.Init(() => s.StatePoints.ToString(), null, day == null);
    }
}
