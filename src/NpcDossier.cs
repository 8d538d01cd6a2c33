/*
 * Keeps one NPC's dossier: found items and actions that the current directives forbid, found
 * interests, and a separate record of forbidden finds already rewarded. AddItem and AddAction
 * first skip anything already listed by name, then file a forbidden find, or else fall through to
 * CheckInterests, which files the find under the first matching interest. Each new entry sets
 * unread, pays the dossier reward when due and signals the quest condition. OnSave writes the
 * state to a queue in a fixed order, and the queue constructor must read it back in exactly that
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Класс, характеризующий персонажей, их предпочтения, запрещённые предметы, хранит инфомацию по этим жанным
/// </summary>
public class NpcDossier
{
    /// <summary>
    /// Save-version guard for the rewarded-finds section; OnSave and the loading constructor both
    /// check it, so the section is written and read under the same condition.
    /// </summary>
    static readonly string COLLECTED_SAVE_VERSION="2.3";

    private ObservableList<DossierItem> m_ForbiddenList = new ObservableList<DossierItem>();
    private ObservableList<DossierInterest> m_Interests = new ObservableList<DossierInterest>();
    /// <summary>
    /// Forbidden finds already rewarded; DossierItemCollected checks this list, and Remove never
    /// touches it, so finding a removed entry again pays nothing.
    /// </summary>
    private readonly List<DossierItem> m_CollectedForbidden = new List<DossierItem>();

    public bool unread=false;

    public NpcDossier(Npc npc)
    {
        Npc = npc;
    }

    // загрузка при загрузке игры
    public NpcDossier(Queue<object> data)
    {
        // Reads values in the order OnSave wrote them: NPC UID, then counted forbidden entries,
        // then interests, then the optional rewarded section; each entry's fields are all dequeued
        // before they are checked, so a skipped entry still leaves the queue aligned.
        string npc_uid=(string)data.Dequeue();
        // The NPC is matched by saved UID among scene objects; if none matches, Npc stays null.
        Npc = Misc.GetAllObjectsInScene<Npc>().FirstOrDefault(n => SaveLoadManager.GetUID(n.gameObject) == npc_uid);

        int count = (int) data.Dequeue();

        while (count-- > 0)
        {
            string action_name = (string) data.Dequeue();
            string item_name = (string) data.Dequeue();

            // "null" is the placeholder OnSave writes for a missing action or item; the action
            // name is checked first, and an entry with both placeholders is dropped.
            if (action_name != "null")
            {
                // Assets are resolved by name among all loaded objects of the type; FirstOrDefault
                // yields null when no name matches.
                m_ForbiddenList.Add(new DossierItem(Resources.FindObjectsOfTypeAll<NPCAction>().FirstOrDefault(a => a.name == action_name), Npc));
            }
            else if (item_name != "null")
            {
                m_ForbiddenList.Add(new DossierItem(Resources.FindObjectsOfTypeAll<InventoryItemBase>().FirstOrDefault(i => i.name == item_name), Npc));
            }
        }

        count = (int) data.Dequeue();

        while (count-- > 0)
        {
            string interest_name = (string) data.Dequeue();
            string action_name = (string) data.Dequeue();
            string item_name = (string) data.Dequeue();
            bool usedInCharacteristic = (bool) data.Dequeue();
            NPCInterest interest = Resources.FindObjectsOfTypeAll<NPCInterest>().FirstOrDefault(i => i.name == interest_name);

            DossierInterest interestData = null;

            if (action_name != "null")
            {
                interestData = new DossierInterest(interest, Resources.FindObjectsOfTypeAll<NPCAction>().FirstOrDefault(a => a.name == action_name));
            }
            else if (item_name != "null")
            {
                interestData = new DossierInterest(interest, Resources.FindObjectsOfTypeAll<InventoryItemBase>().FirstOrDefault(i => i.name == item_name));
            }
            else
            {
                // An interest with neither an action nor an item is logged and skipped only after
                // all four of its values were dequeued.
                Debug.LogError(string.Format("Unknown interest: {0} {1} {2}", interest_name, action_name, item_name));
                continue;
            }
            interestData.usedInCharacteristic = usedInCharacteristic;
            m_Interests.Add(interestData);
        }

        // Read only under the same version check OnSave used when writing this section.
        if (SaveLoadData.CheckSavesVersion(COLLECTED_SAVE_VERSION))
        {
            count = (int)data.Dequeue();

            while (count-- > 0)
            {
                string action_name = (string)data.Dequeue();
                string item_name = (string)data.Dequeue();

                if (action_name != "null")
                {
                    m_CollectedForbidden.Add(new DossierItem(Resources.FindObjectsOfTypeAll<NPCAction>().FirstOrDefault(a => a.name == action_name), Npc));
                }
                else if (item_name != "null")
                {
                    m_CollectedForbidden.Add(new DossierItem(Resources.FindObjectsOfTypeAll<InventoryItemBase>().FirstOrDefault(i => i.name == item_name), Npc));
                }
            }
        }
    }

    public Npc Npc { get; private set; }
    public IObservableCollection<DossierInterest> interests { get { return m_Interests; } }
    public IObservableCollection<DossierItem> forbiddenItems { get { return m_ForbiddenList; } }

    /// <summary>
    /// Returns true when the item is already in the dossier, is forbidden, or matches an interest,
    /// and false only when none of these holds.
    /// </summary>
    public bool AddItem(InventoryItemBase item)
    {
        // Name-based check across both interests and forbidden finds, so a repeat find adds
        // nothing and pays nothing.
        if (HasItem(item))
        {
            return true;
        }

        if (BehaviourSingleton<Directives>.instance.IsItemForbidden(item))
        {
            DossierItem addedItem=new DossierItem(item, Npc);
            addedItem.first_look = true;
            m_ForbiddenList.Add(addedItem);
            unread = true;
            // The reward is paid only when this item is not yet in the rewarded record, compared
            // by reference.
            if (!DossierItemCollected(addedItem))
            {
                // With an apartment, the callback adds the find to the rewarded record of
                // whichever roomer's dossier it is given, so roommates are not paid again for the
                // same item; this NPC's own record is filled only if it is among the roomers.
                if (Npc.apartment)
                {
                    Misc.Modify(Npc.apartment.roomers, (Npc n) => {
                        BehaviourSingleton<Dossier>.instance.GetDossier(n).m_CollectedForbidden.Add(addedItem);
                    });
                }
                else
                {
                    m_CollectedForbidden.Add(addedItem);
                }
                BehaviourSingleton<Funds>.instance.AddDossierSP(BalanceSingleton<GameSettings>.instance.InfoReward);
            }
            // The quest condition fires for every new forbidden entry, even when no reward was
            // paid.
            BehaviourSingleton<QuestManager>.instance.InvokeCondition<FindInfoCondition>(Npc.Data, item);

            return true;
        }
        else
        {
            return CheckInterests(item);
        }
    }
    /// <summary>
    /// Same flow as AddItem, but the rewarded record is always this NPC's own, with no apartment
    /// sharing.
    /// </summary>
    public bool AddAction(NPCAction action)
    {
        if (HasAction(action))
        {
            return true;
        }

        if (BehaviourSingleton<Directives>.instance.IsActionForbidden(action))
        {
            DossierItem addedItem = new DossierItem(action, Npc);

            addedItem.first_look = true;
            m_ForbiddenList.Add(addedItem);
            unread = true;
            if (!DossierItemCollected(addedItem))
            {
                BehaviourSingleton<Funds>.instance.AddDossierSP(BalanceSingleton<GameSettings>.instance.InfoReward);
                m_CollectedForbidden.Add(addedItem);
            }
            BehaviourSingleton<QuestManager>.instance.InvokeCondition<FindInfoCondition>(Npc.Data, action);

            return true;
        }
        else
        {
            return CheckInterests(action);
        }
    }
    public bool HasItem(InventoryItemBase item)
    {
        return HasItem(item.name);
    }
    /// <summary>
    /// Matches by asset name rather than by reference, first among interest items and then among
    /// forbidden items; entries that hold only an action are skipped.
    /// </summary>
    public bool HasItem(string _id)
    {
        foreach (DossierInterest it in m_Interests)
        {
            if (it.item != null && it.item.name.Equals(_id))
            {
                return true;
            }
        }

        foreach (DossierItem item in m_ForbiddenList)
        {
            if (item.Item != null && item.Item.name.Equals(_id))
            {
                return true;
            }
        }

        return false;
    }
    public bool HasAction(NPCAction action)
    {
        return HasAction(action.name);
    }
    public bool HasAction(string _id)
    {
        foreach (DossierInterest it in m_Interests)
        {
            if (it.action != null && it.action.name.Equals(_id))
            {
                return true;
            }
        }

        foreach (DossierItem item in m_ForbiddenList)
        {
            if (item.Action != null && item.Action.name.Equals(_id))
            {
                return true;
            }
        }

        return false;
    }
    public void Remove(DossierItem item)
    {
        m_ForbiddenList.Remove(item);
    }
    public void Remove(DossierItem[] items)
    {
        m_ForbiddenList.RemoveRange(items);
    }
    public void RemoveAll(Predicate<DossierItem> predicate)
    {
        // Builds the array before removing, so the list is not changed while it is being
        // enumerated.
        DossierItem[] itemsToRemove = m_ForbiddenList.Where(item => predicate(item)).ToArray();
        Remove(itemsToRemove);
    }
    public void Add(DossierItem item)
    {
        m_ForbiddenList.Add(item);
    }

    /// <summary>
    /// Проверка интересов в досье
    /// </summary>
    public bool IsInterestInDossierAlready(InventoryItemBase item)
    {
        // True when any interest already in the dossier lists an item with the same name, even if
        // a different item of that interest was the one found.
        IEnumerable<NPCInterest> interestsInDossier = GetInterestsInDossier();

        return interestsInDossier.SelectMany(i => i.InventoryItems).Any(i => item.name == i.name);
    }
    public bool IsInterestInDossierAlready(NPCAction action)
    {
        IEnumerable<NPCInterest> interestsInDossier = GetInterestsInDossier();

        return interestsInDossier.SelectMany(i => i.Actions).Any(a => action.name == a.name);
    }
    private IEnumerable<NPCInterest> GetInterestsInDossier()
    {
        return m_Interests.Select(i => i.interest);
    }

    /// <summary>
    /// Найти интерес персонажа, к которому относится предмет
    /// </summary>
    public static NPCInterest CheckInterests(Npc npc, InventoryItemBase item)
    {
        // Returns the first interest in npc.Data.Interests order that lists an item with the same
        // name, or null; if two interests both list it, the earlier one wins.
        foreach (NPCInterest interest in npc.Data.Interests)
        {
            int counter = interest.InventoryItems.Count(i => i.name.Equals(item.name));
            if (counter > 0)
            {
                return interest;
            }
        }

        return null;
    }
    /// <summary>
    /// Keeps forbidden entries whose item is still forbidden by the directives now, compared by
    /// name; action entries and items no longer forbidden are left out of the result, though they
    /// stay in the list.
    /// </summary>
    public InventoryItemBase[] GetForbiddenItems()
    {
        InventoryItemBase[] forbidden = BehaviourSingleton<Directives>.instance.GetForbiddenItems();
        Func<InventoryItemBase, bool> isForbidden =(InventoryItemBase item) => 
            forbidden.Any(forbiddenItem => forbiddenItem.name.Equals(item.name));

        return
            m_ForbiddenList.Select(i => i.Item).
            Where(item => item != null && isForbidden(item)).
            ToArray();
    }
    /// <summary>
    /// Action counterpart of the item lookup: the first interest listing an action with the same
    /// name, or null.
    /// </summary>
    public static NPCInterest CheckInterests(Npc npc, NPCAction action)
    {
        foreach (NPCInterest interest in npc.Data.Interests)
        {
            int counter = interest.Actions.Count(a => a.name.Equals(action.name));
            if (counter > 0)
            {
                return interest;
            }
        }

        return null;
    }

    /// <summary>
    /// Проверить, интересен ли нпс выбранный предмет
    /// </summary>
    bool CheckInterests(InventoryItemBase item)
    {
        // Files the item under the first matching interest, marks it as newly seen and unread,
        // pays the reward and signals the quest condition with the interest; there is no
        // rewarded-record check here, so the caller's HasItem check is what stops repeats.
        NPCInterest interest = CheckInterests(Npc, item);

        if (interest != null)
        {
            DossierInterest addedItem = new DossierInterest(interest, item);
            addedItem.first_look = true;
            m_Interests.Add(addedItem);
            unread = true;

            BehaviourSingleton<Funds>.instance.AddDossierSP(BalanceSingleton<GameSettings>.instance.InfoReward);
            BehaviourSingleton<QuestManager>.instance.InvokeCondition<FindInfoCondition>(Npc.Data, interest);
        }

        return interest != null;
    }
    /// <summary>
    /// Same as the item version, except that the new entry's first_look is left at its default.
    /// </summary>
    bool CheckInterests(NPCAction action)
    {
        NPCInterest interest = CheckInterests(Npc, action);

        if (interest != null)
        {
            m_Interests.Add(new DossierInterest(interest, action));
            unread = true;
            BehaviourSingleton<Funds>.instance.AddDossierSP(BalanceSingleton<GameSettings>.instance.InfoReward);
            BehaviourSingleton<QuestManager>.instance.InvokeCondition<FindInfoCondition>(Npc.Data, interest);
        }

        return interest != null;
    }

    /// <summary>
    /// Проверка предмета в собранном досье
    /// </summary>
    bool DossierItemCollected(DossierItem item)
    {
        // Compares by reference on whichever of action or item the entry holds; a null field never
        // matches, so an entry with both fields null never counts as collected.
        return m_CollectedForbidden.Any(i => 
            (item.Action != null && item.Action == i.Action)||
            (item.Item != null && item.Item == i.Item));
    }

    /// <summary>
    /// Сохранение
    /// </summary>
    public void OnSave(Queue<object> data)
    {
        // The write order here is the read order of the loading constructor: UID; forbidden count,
        // then action and item names per entry; interest count, then interest name, action, item
        // and flag per entry; then the versioned rewarded section. Changing one side without the
        // other misaligns every later read.
        data.Enqueue(SaveLoadManager.GetUID(Npc.gameObject));

        data.Enqueue(m_ForbiddenList.Count);
        foreach (DossierItem forbidItem in m_ForbiddenList)
        {
            data.Enqueue(forbidItem.Action != null ? forbidItem.Action.name : "null");
            data.Enqueue(forbidItem.Item != null ? forbidItem.Item.name : "null");
        }

        data.Enqueue(m_Interests.Count);
        foreach (DossierInterest interest in m_Interests)
        {
            data.Enqueue(interest.interest.name);
            data.Enqueue(interest.action != null ? interest.action.name : "null");
            data.Enqueue(interest.item != null ? interest.item.name : "null");
            data.Enqueue(interest.usedInCharacteristic);
        }

        // Анализ просмотренных запрещенных предметов
        if (SaveLoadData.CheckSavesVersion(COLLECTED_SAVE_VERSION))
        {
            data.Enqueue(m_CollectedForbidden.Count);
            foreach (DossierItem forbidItem in m_CollectedForbidden)
            {
                data.Enqueue(forbidItem.Action != null ? forbidItem.Action.name : "null");
                data.Enqueue(forbidItem.Item != null ? forbidItem.Item.name : "null");
            }
        }
    }
}
