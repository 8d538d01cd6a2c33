/*
 * Defines the one-shot effects that quests run from their ActivateActions and CompleteActions
 * arrays. Each subclass does one game-side thing in Run, such as adding an item, moving an NPC,
 * arresting someone or starting an ending. Most of them find their target by matching a settings
 * or data asset against objects in the scene with FirstOrDefault. When a lookup fails, some log an
 * error and return, and others simply do nothing.
 */
using FullInspector;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class QuestAction
{
    public abstract void Run();
}

[TaggedProperty("-> Inventory")]
public class AddItemToAppartment : QuestAction
{
    public ApartmentSettings apartment;
    public PropsSettings props;
    public InventoryItemBase Item;
    public override void Run()
    {
        var room = Apartment.GetAllApartments().FirstOrDefault(a => a.m_Settings.Equals(apartment));
        if (room == null) { Debug.LogError("can't find apartment"); return; }
        // With no props set, the item goes into a random prop of the room; otherwise it goes into
        // the first prop whose settings match, and nothing happens if none matches.
        if (props == null)
        {
            room.GetProps().RandomElement().Inventory.Add(Item);
        }
        else
        {
            room.GetProps().FirstOrDefault(p => p.m_Settings.Equals(props))?.Inventory.Add(Item);
        }
    }
}

[TaggedProperty("-> Inventory")]
public class AddItemToInventory : QuestAction
{
    public InventoryItemBase Item;

    public override void Run()
    {
        BehaviourSingleton<Player>.instance.inventory.Add(Item);
    }
}

[TaggedProperty("-> Inventory")]
public class AddItemToProps : QuestAction
{
    public SearchableProps Props;
    public InventoryItemBase Item;

    public override void Run()
    {
        // Uses Unity's object truth test, so nothing is added when either reference is unset or
        // destroyed.
        if (Props && Item)
        {
            Props.Inventory.Add(Item);
        }
    }
}

[TaggedProperty("-> Inventory")]
public class AddItemsToNpcApartment : QuestAction
{
    public NPCData Npc;
    public PropsSettings PropsU;
    public List<InventoryItemBase> Items;
    public override void Run()
    {
        // Only NPCs returned by Apartment.GetAllRoomers are searched.
        Npc npc = Apartment.GetAllRoomers().FirstOrDefault(n => n.Data.Equals(Npc));
        if (npc)
        {
            // With PropsU unset, every prop in the NPC's apartment qualifies. The query is lazy
            // and RandomElement runs once per item, so each item may land in a different prop.
            var props = npc.apartment.GetProps().Where(pr => PropsU == null || PropsU.Equals(pr.m_Settings));
            Items.Modify(item => props.RandomElement().Inventory.Add(item));
        }
        else Debug.LogError("can't found npc");
    }
}

[TaggedProperty("-> Apartment")]
public class AddNpcForRent : QuestAction
{
    public Npc[] Npc;
    public override void Run()
    {
        BehaviourSingleton<NPCRespawnController>.instance.AddToList(Npc);
    }
}

[TaggedProperty("-> Npc")]
public class AddNpcSaleItem : QuestAction
{
    public InventoryItemBase Item;
    public int CountU;

    /// <summary>
    /// Maps the current chapter to the dealer's data name; a chapter missing from this map makes
    /// the indexer at Run throw KeyNotFoundException.
    /// </summary>
    private Dictionary<ChaptersSettings.Chapters, string> m_DealerDataNames = new Dictionary<ChaptersSettings.Chapters, string>()
    {
        {ChaptersSettings.Chapters.Main, "Fat_Dealer"},
        {ChaptersSettings.Chapters.BlissfulSleep, "Fat_Dealer_dlc"}
    };

    public override void Run()
    {
        string dealerName = m_DealerDataNames[BalanceSingleton<ChaptersSettings>.instance.CurrentChapter];
        Npc dealer = Misc.GetAllObjectsInScene<Npc>().FirstOrDefault(n => n.Data.name.Equals(dealerName));
        if (dealer)
        {
            // A positive CountU uses the counted Add overload; zero or a negative value uses the
            // overload without a count.
            if (CountU > 0)
            {
                dealer.SaleItems.Add(Item, CountU);
            }
            else
            {
                dealer.SaleItems.Add(Item);
            }
        }
        else
        {
            Debug.LogError("AddNpcSaleItem can't find " + dealerName);
        }
    }
}

[TaggedProperty("-> Npc")]
public class ArrestNpc : QuestAction
{
    public NPCData NpcData;

    public override void Run()
    {
        var npc = Misc.GetAllObjectsInScene<Npc>().FirstOrDefault(n => n.Data.Equals(NpcData));
        if (npc)
        {
            BehaviourSingleton<Police>.instance.StartArrestOnly(npc);
        }
        else Debug.LogError("can't find npc");
    }
}

[TaggedProperty("-> Player")]
public class ArrestPlayer : QuestAction
{
    public override void Run()
    {
        BehaviourSingleton<Police>.instance.StartArrestPlayer(BehaviourSingleton<Player>.instance.CurrentApartment);
    }
}

[TaggedProperty("-> Scene components")]
public class BasementLock : QuestAction
{
    public override void Run()
    {
        RTSCameraController.instance.BasementLock();
    }
}

[TaggedProperty("-> Scene components")]
public class BasementUnlock : QuestAction
{
    public override void Run()
    {
        RTSCameraController.instance.BasementUnlock();
    }
}

[TaggedProperty("-> Player")]
public class BillForPlayer : QuestAction
{
    public string Description;
    public int Money;

    public override void Run()
    {
        BehaviourSingleton<BillChecker>.instance.AddBill(Money, Description, 86400f);
    }
}

[TaggedProperty("-> Props")]
public class BokeProps : QuestAction
{
    public ApartmentSettings apartment;
    public PropsSettings props;
    public override void Run()
    {
        var room = Apartment.GetAllApartments().FirstOrDefault(a => a.m_Settings.Equals(apartment));
        if (room != null)
        {
            // Searches SearchableProps under the room; nothing happens if the room or a matching
            // prop is missing.
            var prop = room.GetComponentsInChildren<SearchableProps>().FirstOrDefault(s => s.m_Settings.Equals(props));
            if (prop != null)
            {
                prop.TryToBroke();
            }
        }
    }
}

[TaggedProperty("-> Npc")]
public class ChangeNpcData : QuestAction
{
    public NPCData From;
    public NPCData To;
    public override void Run()
    {
        Npc npc = Npc.GetAllNpcs().FirstOrDefault(p => p.Data.Equals(From));
        if (npc)
        {
            npc.ChangeNPCData(To);
        }
    }
}

[TaggedProperty("-> Endings")]
public class EndGameAction : QuestAction
{
    public override void Run()
    {
        EndGameController.instance.EndGame();
    }
}

[TaggedProperty("-> Endings")]
public class EndGameDlc : QuestAction
{
    public EndGameController.BlissfulDreamEndings Type;

    public override void Run()
    {
        var flow = BehaviourSingleton<Police>.instance.StartArrestPlayer(BehaviourSingleton<Player>.instance.CurrentApartment, true);

        // The ending starts only when the arrest flow reports completion; Type is read at that
        // moment.
        flow.CompleteCallback += (PoliceCall policeCall) =>
        {
            EndGameController.instance.DlcEndGame(Type);
        };
    }
}

[TaggedProperty("-> Endings")]
public class EndGameExplosion : QuestAction
{
    public override void Run()
    {
        EndGameController.instance.Explosion();
    }
}

[TaggedProperty("-> Endings")]
public class FamilyDeath : QuestAction
{
    public EndGameController.FamilyMember Member;

    public override void Run()
    {
        EndGameController.instance.FamilyMemberDeath(Member);
    }
}

[TaggedProperty("-> Npc")]
public class HandleNpcAction : QuestAction
{
    public HandleNpcActionType Type;
    public NPCData Data;
    public enum HandleNpcActionType { Pause, Resume }

    public override void Run()
    {
        Npc npc = Npc.GetAllNpcs().FirstOrDefault(n => n.Data.Equals(Data));
        if (!npc) { Debug.LogError("can't find npc"); return; }
        // Pause clears the NPC's Settler flag and Resume sets it again.
        switch (Type)
        {
            case HandleNpcActionType.Pause:
                npc.Settler = false;
                break;
            case HandleNpcActionType.Resume:
                npc.Settler = true;
                break;

        }
    }
}

[TaggedProperty("-> Npc")]
public class MoveinNpc : QuestAction
{
    public NPCData Candidate;
    public NPCData OwnerU;
    public ApartmentSettings ApartmentU;
    public bool Force;
    public override void Run()
    {
        Apartment rent = null;
        var npcs = Npc.GetAllNpcs();
        // OwnerU is checked first, then ApartmentU. If both are unset, rent stays null and the
        // error path below returns.
        if (OwnerU != null)
        {
            rent = npcs.FirstOrDefault(n => n.Data.Equals(OwnerU))?.apartment;
        }
        else if (ApartmentU != null)
        {
            rent = Apartment.GetAllApartments().FirstOrDefault(a => a.m_Settings.Equals(ApartmentU));
        }
        if (rent == null) { Debug.LogError("can't find apartment"); return; }
        Npc candidate = npcs.FirstOrDefault(n => n.Data.Equals(Candidate));
        // Force calls candidate.ForceRent; otherwise the apartment's Rent is called with a
        // one-element array.
        if (Force)
        {
            candidate.ForceRent(rent);
        }
        else
        {
            rent.Rent(new[] { candidate });
        }
    }
}

[TaggedProperty("-> Apartment")]
public class MoveoutApartment : QuestAction
{
    public ApartmentSettings apartment;

    public override void Run()
    {
        var room = Apartment.GetAllApartments().FirstOrDefault(a => a.m_Settings.Equals(apartment));

        room.MoveOut();
    }
}

[TaggedProperty("-> Endings")]
public class NoMansSkyEnd : QuestAction
{
    public override void Run()
    {
        EndGameController.instance.NoMansSky();
    }
}

[TaggedProperty("-> Endings")]
public class ParamedicSanitationAction : QuestAction
{
    public override void Run()
    {
        BehaviourSingleton<Paramedic>.instance.StartGlobalSanitation();
    }
}
