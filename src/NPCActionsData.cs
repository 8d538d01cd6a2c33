/*
 * Balance asset holding the usual and social NPC action lists.
 */
using UnityEngine;


public class NPCActionsData : BalanceObject {
    public NPCAction[] UsualActions;
    public NPCSocialAction[] SocialActions;
}
