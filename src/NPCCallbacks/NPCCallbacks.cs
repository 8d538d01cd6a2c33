/*
 * NPCActionCallback implementations that ignore the given npc and action. One makes the player
 * fight and shows a bill with the health cost; the other kills the player.
 */
namespace NPCCallbacks
{
    public class PlayerFight : NPCActionCallback
    {
        public override void Run(Npc n, NPCAction a)
        {
            BehaviourSingleton<Player>.instance.Fight();
            BehaviourSingleton<SceneGui>.instance.GetComponentInChildren<BillWindow>(true).Show("$10923", BalanceSingleton<GameSettings>.instance.HealthCost);
        }
    }

    public class PlayerDead : NPCActionCallback
    {
        public override void Run(Npc n, NPCAction a)
        {
            BehaviourSingleton<Player>.instance.Dead();
        }
    }
}
