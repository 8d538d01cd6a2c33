using System;
using System.Collections.Generic;

// One ending track: quests add points to its values, and the final sequence shows the value that scored most.
[Serializable]
public class EndGame
{
    // The ids are named only in the balance data; no code names one.
    public enum EndGameIds
    {
    }

    [Serializable]
    public class EndGameValue
    {
        public EndGameIds Id;
        public int Value;
    }

    public string Name;
    public List<EndGameValue> Values = new List<EndGameValue>();
}
