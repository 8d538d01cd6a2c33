/*
 * Balance object that lists all configured npc types.
 */
using FullInspector;
using UnityEngine;

public class NPCTypesSettings : BalanceObject
{
    public NPCType[] Types;
}
