/*
 * Sets the Animator integer "state" for an Npc's phone. It is 1 when an active quest with
 * GiverFlag set has this Npc's data as giver and the phone is not in use, otherwise 0. The value
 * is recomputed in Start, on every change to the active-quest collection and on every InUse
 * assignment.
 */
using UnityEngine;
[RequireComponent(typeof(Npc))]
public class SpyPhone : MonoBehaviour
{
    private Animator animator;

    private NPCData data;

    private bool inUse;
    public bool InUse
    {
        get
        {
            return inUse;
        }
        set
        {
            inUse = value;
            UpdateState();
        }
    }

    // Use this for initialization
    void Start()
    {
        animator = GetComponentInChildren<Animator>();
        data = GetComponentInChildren<Npc>().Data;

        BehaviourSingleton<QuestManager>.instance.activeQuests.ChangedEvent += delegate (ObservableCollectionEvent operation, object[] objects)
        {
            UpdateState();
        };

        UpdateState();
    }

    public void UpdateState()
    {
        bool questAvailable = System.Linq.Enumerable.Any(BehaviourSingleton<QuestManager>.instance.activeQuests as IObservableCollection<Quest>, q => q.GiverFlag && data.Equals(q.Giver));
        bool questWaiting = InUse ? false : questAvailable;
        animator.SetInteger("state", questWaiting ? 1 : 0);
    }

}
