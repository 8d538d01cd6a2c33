/*
 * Concrete quest conditions, each declaring CheckCondition overloads whose parameters fit one kind
 * of game event, returning true when the event passes the inspector-set filters. Most fields
 * ending in U are optional filters where null accepts anything. Counting conditions seed a
 * remaining count in OnActivated and add each reported amount, so negative reports count down.
 * They complete at zero or below, while DescriptionUpdater formats progress into the description
 * text. Extra state goes onto the save queue after the base flag and is read back in the same
 * order.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AddPosterCondition : QuestCondition
{
    public readonly int Count = 1;
    public readonly InventoryItemFurniture ItemU;

    /// <summary>
    /// Remaining count: starts at Count and is zero or below on completion.
    /// </summary>
    private int m_Count;

    public override void OnActivated()
    {
        m_Count = Count;
        DescriptionChanged();
    }

    /// <summary>
    /// Items match by name, not reference, and _count is added. Example: Count 3 and three reports
    /// of -1 leave m_Count 0 and return true.
    /// </summary>
    public bool CheckCondition(InventoryItemFurniture item, int _count)
    {
        if (ItemU == null || ItemU.name.Equals(item.name))
        {
            m_Count += _count;
            DescriptionChanged();
            return m_Count <= 0;
        }
        return false;
    }

    protected override string DescriptionUpdater(string _description)
    {
        // Progress shown is Count minus remaining, e.g. Count 3 with m_Count 1 shows 2.
        return string.Format(_description, (Count - m_Count).ToString());
    }

    public override void OnSave(Queue<object> data)
    {
        base.OnSave(data);
        data.Enqueue(m_Count);
    }

    public override void OnLoad(Queue<object> data)
    {
        base.OnLoad(data);
        m_Count = (int)data.Dequeue();
    }
}

public class AnswerPhoneCondition : QuestCondition
{
    /// <summary>
    /// Completes on the first event of this type.
    /// </summary>
    public bool CheckCondition()
    {
        return true;
    }
}

public class ApartmentEmpty : QuestCondition
{
     public readonly ApartmentSettings ApartmentSettings;

    /// <summary>
    /// True for the apartment whose settings equal ApartmentSettings; there is no null wildcard
    /// here.
    /// </summary>
    public bool CheckCondition(Apartment apartment)
    {
        return apartment.m_Settings.Equals(ApartmentSettings);
    }
}

public class ApartmentsEmpty : QuestCondition
{
    /// <summary>
    /// Completes on the first event of this type.
    /// </summary>
    public bool CheckCondition()
    {
        return true;
    }
}

/// <summary>
/// True only for the event carrying day number Day.
/// </summary>
public class BeginDayCondition : QuestCondition
{
    public readonly int Day;

    public bool CheckCondition(int day)
    {
        return day == Day;
    }
}

public class BloodTestCondition : QuestCondition
{
    private int m_Count;
    private int m_Tested;

    /// <summary>
    /// m_Count is the number of pending blood-test calls at activation. m_Tested starts equal and
    /// counts down as reports are added. With none pending it completes at once.
    /// </summary>
    public override void OnActivated()
    {
        m_Count = Paramedic.instance.GetCallsCount<ParamedicBloodTest>();
        m_Tested = m_Count;
        DescriptionChanged();
        if(m_Count == 0)
        {
            OnComplete();
        }
    }

    public bool CheckCondition(Npc npc, int _count)
    {
        m_Tested += _count;
        DescriptionChanged();
        return m_Tested <= 0;
    }

    protected override string DescriptionUpdater(string _description)
    {
        // Shows done of total, e.g. 4 calls with m_Tested 1 gives 3 of 4.
        return string.Format(_description, (m_Count - m_Tested), m_Count);
    }

    public override void OnSave(Queue<object> data)
    {
        base.OnSave(data);
        data.Enqueue(m_Count);
        data.Enqueue(m_Tested);
    }

    public override void OnLoad(Queue<object> data)
    {
        base.OnLoad(data);
        m_Count = (int)data.Dequeue();
        m_Tested = (int)data.Dequeue();
    }
}

public class BuyPropsCondition : QuestCondition
{
    public readonly int Count = 1;
    public readonly ShopItem ItemU;

    private int m_Count;

    public override void OnActivated()
    {
        m_Count = Count;
        DescriptionChanged();
    }

    /// <summary>
    /// Only a matching purchase decrements. The result reflects the remaining count either way, so
    /// a non-matching purchase returns false unless the target was already reached.
    /// </summary>
    public bool CheckCondition(ShopItem item)
    {
        if (ItemU == null || item.Equals(ItemU))
        {
            m_Count--;
            DescriptionChanged();
        }
        return m_Count <= 0;
    }

    protected override string DescriptionUpdater(string _description)
    {
        return string.Format(_description, (Count - m_Count).ToString());
    }

    public override void OnSave(Queue<object> data)
    {
        base.OnSave(data);
        data.Enqueue(m_Count);
    }

    public override void OnLoad(Queue<object> data)
    {
        base.OnLoad(data);
        m_Count = (int)data.Dequeue();
    }
}

public class CheckObjectState : QuestCondition
{
    public readonly GameObject Object;
    public readonly bool IsActive;

    public override void OnActivated()
    {
        // Checked only at activation. The object's hierarchy state must equal IsActive.
        if(Object.activeInHierarchy == IsActive)
        {
            OnComplete();
        }
    }
}

public class DialogueCondition : QuestCondition
{
    public readonly string Id;

    public bool CheckCondition(string id)
    {
        // Ordinal string comparison of the dialogue id.
        return id == Id;
    }
}

public class FindInfoCondition : QuestCondition
{
    public readonly NPCData DataU;
    [FullInspector.InspectorHideIf("HideInterest")]
    public readonly NPCInterest InterestU;
    [FullInspector.InspectorHideIf("HideForbiddenItem")]
    public readonly InventoryItemBase ItemU;
    [FullInspector.InspectorHideIf("HideForbiddenAction")]
    public readonly NPCAction ActionU;

    /// <summary>
    /// Each Hide property hides a filter once either of the other two is set, so at most one of
    /// interest, item or action is chosen.
    /// </summary>
    private bool HideInterest { get { return ItemU != null || ActionU != null; } }
    private bool HideForbiddenItem { get { return InterestU != null || ActionU != null; } }
    private bool HideForbiddenAction { get { return InterestU != null || ItemU != null; } }

    /// <summary>
    /// Each overload handles one kind of discovery and fails if a filter of another kind is set;
    /// e.g. with ItemU set, a found interest never matches.
    /// </summary>
    public bool CheckCondition(NPCData _data, NPCInterest _interest)
    {
        return (DataU == null || DataU.Equals(_data)) &&
            (ActionU == null && ItemU == null && (InterestU == null || InterestU.Equals(_interest)));
    }
    public bool CheckCondition(NPCData _data, InventoryItemBase _item)
    {
        return (DataU == null || DataU.Equals(_data)) &&
            (ActionU == null && InterestU == null && (ItemU == null || ItemU.name.Equals(_item.name)));
    }
    

    public bool CheckCondition(NPCData _data, NPCAction _action)
    {
        return (DataU == null || DataU.Equals(_data)) &&
            (ItemU == null && InterestU == null && (ActionU == null || ActionU.Equals(_action)));
    }
}

public class FindObjectCondition : QuestCondition
{
    public readonly InventoryItemBase Item;
    public readonly ApartmentSettings ApartmentU;
    public readonly PropsSettings PropsU;

    public bool CheckCondition(Apartment apartment, SearchableProps props, InventoryItem item)
    {
        // Item is required and compared by name; the apartment and props filters are optional.
        return Item.name.Equals(item.name) && (ApartmentU == null || ApartmentU.Equals(apartment.m_Settings)) &&
            (PropsU == null || PropsU.Equals(props.m_Settings));
    }
}

public class GetItemFromDealerCondition : QuestCondition
{
    public readonly InventoryItemBase Item;

    public bool CheckCondition(InventoryItemBase item)
    {
        // Matches by item name, as do the two inventory conditions below.
        return Item.name.Equals(item.name);
    }
}

public class GetToInventoryObjectCondition : QuestCondition
{
    public readonly InventoryItemBase Item;

    public bool CheckCondition(InventoryItemBase item)
    {
        return Item.name.Equals(item.name);
    }
}

public class GiveFromInventoryObjectCondition : QuestCondition
{
    public readonly InventoryItemBase Item;

    public bool CheckCondition(InventoryItemBase item)
    {
        return Item.name.Equals(item.name);
    }
}

public class InstallSpyDeviceCondition : QuestCondition
{
    public readonly int Count = 1;
    public readonly InventoryItemSpyDevice DeviceU;
    public readonly ApartmentSettings SettingsU;

    private int m_Count;

    public override void OnActivated()
    {
        m_Count = Count;
        DescriptionChanged();
    }

    /// <summary>
    /// The device is matched by name and the apartment by settings. Only a report passing both
    /// filters changes the count, and _count is added as with the other counters.
    /// </summary>
    public bool CheckCondition(InventoryItemSpyDevice item, Apartment apartment, int _count)
    {
        if (DeviceU == null || DeviceU.name.Equals(item.name))
        {
            if (SettingsU == null || SettingsU.Equals(apartment.m_Settings))
            {
                m_Count += _count;
                DescriptionChanged();
                return m_Count <= 0;
            }
        }
        return false;
    }

    protected override string DescriptionUpdater(string _description)
    {
        return string.Format(_description, (Count - m_Count).ToString());
    }

    public override void OnSave(Queue<object> data)
    {
        base.OnSave(data);
        data.Enqueue(m_Count);
    }

    public override void OnLoad(Queue<object> data)
    {
        base.OnLoad(data);
        m_Count = (int)data.Dequeue();
    }
}

/// <summary>
/// Reads the live inventory count instead of counting reports, so it stores no progress of its own.
/// </summary>
public class ItemInInventoryCondition : QuestCondition
{
    public readonly int Count;
    public readonly InventoryItemBase Item;

    public override void OnActivated()
    {
        DescriptionChanged();
        // Already holding enough completes at activation; otherwise it listens for inventory
        // changes.
        if (ItemsCount() >= Count)
        {
            OnComplete();
        }
        else
        {
            Subscribe();
        }
    }

    /// <summary>
    /// Takes no arguments. On success it unsubscribes, so later inventory changes are no longer
    /// forwarded.
    /// </summary>
    public bool CheckCondition()
    {
        DescriptionChanged();
        bool success = ItemsCount() >= Count;
        if (success)
        {
            Player.instance.inventory.ItemCountChangedEvent -= OnChange;
        }
        return success;
    }

    /// <summary>
    /// No count is saved, so after load only an unfinished condition restores its subscription.
    /// </summary>
    public override void OnLoad(Queue<object> data)
    {
        base.OnLoad(data);
        DescriptionChanged();
        if (!complete)
        {
            Subscribe();
        }
    }

    protected override string DescriptionUpdater(string _description)
    {
        // Once complete it shows Count of Count, since the live count may have dropped afterwards.
        return string.Format(_description, complete ? Count : ItemsCount(), Count);
    }

    private int ItemsCount()
    {
        InventoryItemBase invItem = Player.instance.inventory.Find(Item.name);
        // An item absent from the inventory counts as 0.
        return !invItem ? 0 : invItem.count;
    }

    private void Subscribe()
    {
        Player.instance.inventory.ItemCountChangedEvent += OnChange;
    }

    private void OnChange(InventoryItemBase i)
    {
        // Every inventory change asks the quest manager to invoke conditions of this type instead
        // of checking directly.
        QuestManager.instance.InvokeCondition<ItemInInventoryCondition>();
    }
}

public class MoneyCondition : QuestCondition
{
    [FullInspector.InspectorHideIf("HideCount")]
    public readonly int Count;
    [FullInspector.InspectorHideIf("HideVariableName")]
    public readonly string VariableName;

    private int m_Count;

    public override void OnActivated()
    {
        // The target is Count unless VariableName is set, in which case it is the dialogue
        // variable cast to int. Already having that much money completes at activation.
        m_Count = !HideCount ? Count : (int)GameSettings.instance.FindDialogueVar(VariableName);
        DescriptionChanged();
        if (Funds.instance.Money >= m_Count)
        {
            OnComplete();
        }
    }

    /// <summary>
    /// _count is ignored; the test compares the current balance against the stored target.
    /// </summary>
    public bool CheckCondition(int _count)
    {
        DescriptionChanged();
        return Funds.instance.Money >= m_Count;
    }

    protected override string DescriptionUpdater(string _description)
    {
        return string.Format(_description, Funds.instance.Money, m_Count);
    }

    /// <summary>
    /// Setting either field hides the other: a name hides Count, and a positive Count hides the
    /// name.
    /// </summary>
    private bool HideCount { get { return !string.IsNullOrEmpty(VariableName); } }
    private bool HideVariableName { get { return Count > 0; } }

    public override void OnSave(Queue<object> data)
    {
        base.OnSave(data);
        data.Enqueue(m_Count);
    }

    public override void OnLoad(Queue<object> data)
    {
        base.OnLoad(data);
        m_Count = (int)data.Dequeue();
    }
}

public class NpcDead : QuestCondition
{
    public readonly NPCData NpcData;

    public bool CheckCondition(Npc npc)
    {
        // Matches the reported Npc by its data.
        return npc.Data.Equals(NpcData);
    }
}

public class NpcDisabled : QuestCondition
{
    public readonly NPCData NpcData;

    public override void OnActivated()
    {
        // Finds the first scene Npc with this data. Completes at activation only if that Npc
        // exists and its own object is inactive.
        Npc npc = Misc.GetAllObjectsInScene<Npc>().FirstOrDefault(n => n.Data.Equals(NpcData));
        if(npc && !npc.gameObject.activeSelf)
        {
            OnComplete();
        }
    }

    public bool CheckCondition(Npc npc)
    {
        return npc.Data.Equals(NpcData);
    }
}

public class PutItemToApartment : QuestCondition
{
    [FullInspector.InspectorHideIf("HideApartment")]
    public readonly ApartmentSettings ApartmentU;
    [FullInspector.InspectorHideIf("HideNpc")]
    public readonly NPCData NpcU;
    public readonly PropsSettings[] PropsU;
    public readonly InventoryItemBase Item;

    private bool HideApartment{ get { return NpcU != null; } }
    private bool HideNpc { get { return ApartmentU != null; } }

    public bool CheckCondition(Apartment apartment, SearchableProps props, InventoryItemBase item)
    {
        // Item is compared by reference. A null or empty props list accepts any prop; otherwise
        // the prop's settings must be in the list. The apartment must match ApartmentU or have a
        // roomer with NpcU data; with both unset this never matches.
        return Item == item && ((PropsU == null || !PropsU.Any() || PropsU.Any(p => p == props.m_Settings)) &&
            ((ApartmentU != null && ApartmentU.Equals(apartment.m_Settings)) || (NpcU != null && apartment.roomers.Any(n => n.Data == NpcU))));
    }
}

public class ReadMailCondition : QuestCondition
{
    public readonly GameObject Page;
    public readonly bool Face = true;
    public readonly bool Back;

    private bool faceViewed;
    private bool backViewed;

    /// <summary>
    /// Views are remembered per side of the page with the matching name, and Face and Back choose
    /// which sides are required. Example: Face true and Back false returns true after the first
    /// front view. With both false, any call returns true.
    /// </summary>
    public bool CheckCondition(string pageName, bool faceSide)
    {
        if (pageName.Equals(Page.name))
        {
            if (faceSide)
            {
                faceViewed = true;
            }
            else
            {
                backViewed = true;
            }
        }
        return (!Face || faceViewed) && (!Back || backViewed);
    }

    public override void OnSave(Queue<object> data)
    {
        base.OnSave(data);
        data.Enqueue(faceViewed);
        data.Enqueue(backViewed);
    }

    public override void OnLoad(Queue<object> data)
    {
        base.OnLoad(data);
        faceViewed = (bool)data.Dequeue();
        backViewed = (bool)data.Dequeue();
    }
}

public class RentApartmentCondition : QuestCondition
{
    public readonly ApartmentSettings ApartmentU;
    public readonly NPCData NpcU;

    public bool CheckCondition(Apartment apartment, Npc npc)
    {
        // Both filters are optional; with both null, any rental matches.
        return (ApartmentU == null || ApartmentU.Equals(apartment.m_Settings)) && (NpcU == null || NpcU.Equals(npc.Data));
    }
}

public class RepairApartmentCondition : QuestCondition
{
    public readonly ApartmentSettings SettingsU;

    public bool CheckCondition(Apartment apartment)
    {
        // A null SettingsU accepts any repaired apartment.
        return SettingsU == null || apartment.m_Settings.Equals(SettingsU);
    }
}

public class RepairPropsCondition : QuestCondition
{
    public readonly PropsSettings PropsU;
    public readonly ApartmentSettings ApartmentU;

    private int m_Count;
    private int m_Repaired;

    public override void OnActivated()
    {
        // The total is the number of broken props at activation in the matching apartments; with
        // none, it completes at once.
        Apartment[] apartments = Apartment.GetAllApartments().Where(apartment => ApartmentU == null || ApartmentU.Equals(apartment.m_Settings)).ToArray();
        SearchableProps[] props = apartments.SelectMany(a => a.GetProps()).Where(prop => (PropsU == null || PropsU.Equals(prop.m_Settings)) && prop.Broke).ToArray();
        m_Count = props.Count();
        m_Repaired = m_Count;
        DescriptionChanged();
        if (m_Count == 0)
        {
            OnComplete();
        }
    }

    public bool CheckCondition(Apartment apartment, SearchableProps props, int _count)
    {
        if (ApartmentU == null || ApartmentU.Equals(apartment.m_Settings))
        {
            if (PropsU == null || PropsU.Equals(props.m_Settings))
            {
                // _count is added. Example: 3 broken and three reports of -1 end at m_Repaired 0,
                // shown as 3 of 3.
                m_Repaired += _count;
                DescriptionChanged();
                return m_Repaired <= 0;
            }
        }
        return false;
    }

    protected override string DescriptionUpdater(string _description)
    {
        return string.Format(_description, (m_Count - m_Repaired).ToString(), m_Count.ToString());
    }

    public override void OnSave(Queue<object> data)
    {
        base.OnSave(data);
        data.Enqueue(m_Count);
        data.Enqueue(m_Repaired);
    }

    public override void OnLoad(Queue<object> data)
    {
        base.OnLoad(data);
        m_Count = (int)data.Dequeue();
        m_Repaired = (int)data.Dequeue();
    }
}

public class SearchApartmentCondition : QuestCondition
{
    public readonly ApartmentSettings ApartmentU;
    public readonly PropsSettings PropsU;

    public bool CheckCondition(Apartment apartment, SearchableProps props)
    {
        // Both filters are optional; with both null, any search matches.
        return (ApartmentU == null || ApartmentU.Equals(apartment.m_Settings)) && (PropsU == null || PropsU.Equals(props.m_Settings));
    }
}
