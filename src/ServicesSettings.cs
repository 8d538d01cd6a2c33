using System;

public class ServicesSettings : BalanceSingleton<ServicesSettings>
{
    /// <summary>
    /// Once achievement Key is achieved, the ids in Value (separated by spaces) are unlocked too.
    /// </summary>
    [Serializable]
    public struct MappingId
    {
        public string Key;
        public string Value;
    }

    public MappingId[] AutoUnlockedMap = { };
}
