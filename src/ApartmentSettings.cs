/*
 * Holds each apartment's balance data: its label and number, repair cost, starting rent, upkeep
 * costs, repair duration and go-home action.
 */
using FullInspector;

public class ApartmentSettings : BalanceObject
{
    public string m_Label;
    /// <summary>
    /// Apartment sorts its static list by this number, and TryRepair passes it to the repair
    /// purchase.
    /// </summary>
    public int m_Number = 1;
    [InspectorName("Стоимость восстановления")]
    public int m_RepairCost;
    [InspectorName("Начальная рента")]
    public int m_InitialRentMoney;
    [InspectorName("Расходы на содержание")]
    public int m_Costs;
    public bool m_Visible = true;
    [InspectorName("Время ремонта")]
    public RealTime m_RepairTime = new RealTime() { seconds = 10 };
    public NPCAction m_GoHomeAction;
}
