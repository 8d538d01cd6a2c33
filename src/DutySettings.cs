/// <summary>
/// Balance asset holding a list of daily duty entries, each with a day number, money, a trust award
/// and a trust penalty.
/// </summary>
public class DutySettings : BalanceObject
{
    #region Nested type: DailyDuty

    public class DailyDuty
    {
        public readonly int Day = 1;
        public readonly int Money;
        public readonly int TrustAward;
        public readonly int TrustPenalty;
    }

    #endregion

    public readonly DailyDuty[] Duty;
}
