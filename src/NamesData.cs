/*
 * Balance object holding male, female and second-name lists.
 */
using System;

[Serializable]
public class NamesData : BalanceObject
{
    public string[] MaleNames;
    public string[] FemaleNames;
    public string[] SecondNames;
}
