/*
 * Collects report, characteristic and blackmail outcomes as ReportResult records and resolves them
 * frame by frame. AddRaport and AddCharacteristics score each submission at once through its own
 * Check and insert the result at the front of m_Results, so the list runs newest first. Update
 * picks up results that are neither Processed nor Complete, marks them Processed, and either
 * finishes them immediately or hands them to police or an NPC action whose callback finishes them
 * later. OnCheckComplete finishes results and moves money. The counters and the list persist
 * through SaveLoadHandler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ReportChecker : BehaviourSingleton<ReportChecker>, SaveLoadHandler
{
    private ObservableList<ReportResult> m_Results = new ObservableList<ReportResult>();

    event Action<string, string> AddReportEventN;
    public event Action<string, string> AddReportEvent
    {
        // Lock-free add: read the current delegate, combine it, and swap it in only if the field
        // still holds what was read. If another thread changed the field, CompareExchange returns
        // the newer value and the loop retries.
        add
        {
            Action<string, string> action = AddReportEventN;
            Action<string, string> action2;
            do
            {
                action2 = action;
                action = System.Threading.Interlocked.CompareExchange(ref AddReportEventN, (Action<string, string>)Delegate.Combine(action2, value), action);
            }
            while (action != action2);
        }
        remove
        {
            Action<string, string> action = AddReportEventN;
            Action<string, string> action2;
            do
            {
                action2 = action;
                action = System.Threading.Interlocked.CompareExchange(ref AddReportEventN, (Action<string, string>)Delegate.Remove(action2, value), action);
            }
            while (action != action2);
        }
    }



    event Action<ReportResult> CheckResultEventN;
    public event Action<ReportResult> CheckResultEvent
    {
        add
        {
            Action<ReportResult> action = CheckResultEventN;
            Action<ReportResult> action2;
            do
            {
                action2 = action;
                action = System.Threading.Interlocked.CompareExchange(ref CheckResultEventN, (Action<ReportResult>)Delegate.Combine(action2, value), action);
            }
            while (action != action2);
        }
        remove
        {
            Action<ReportResult> action = CheckResultEventN;
            Action<ReportResult> action2;
            do
            {
                action2 = action;
                action = System.Threading.Interlocked.CompareExchange(ref CheckResultEventN, (Action<ReportResult>)Delegate.Remove(action2, value), action);
            }
            while (action != action2);
        }
    }

    /// <summary>
    /// Pre-incremented in AddRaport, so the first report is numbered 1. It is saved and restored
    /// along with the results.
    /// </summary>
    public int reportNumber { get; private set; }

    public int characteristicNumber { get; private set; }

    private void Awake()
    {
        SaveLoadManager.Handle(this);
    }

    private void Start()
    {
    }

    /// <summary>
    /// An NPC is blocked while any of its Raport-type results is not Complete. Characteristic and
    /// blackmail results never block it. The match is by reference, so loaded results with a null
    /// npc never match a live NPC.
    /// </summary>
    public bool AvailableForRaport(Npc npc)
    {
        foreach (ReportResult reportResult in m_Results)
        {
            if (reportResult.Type == ReportResult.RaportType.Raport && reportResult.npc == npc && !reportResult.Complete)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// The event fires before the check, so listeners hear about failing submissions too. The
    /// result waits in the list for Update to dispatch it.
    /// </summary>
    public void AddRaport(Raport raport)
    {
        if (AddReportEventN != null)
        {
            AddReportEventN(raport.department, LC.T(603));
        }
        ReportResult item = raport.Check(++reportNumber);
        m_Results.Insert(0, item);
    }

    public IObservableCollection<ReportResult> reportResults => m_Results;

    public void AddCharacteristics(Characteristic c)
    {
        if (AddReportEventN != null)
        {
            AddReportEventN(c.department, LC.T(604));
        }
        ReportResult item = c.Check(++characteristicNumber);
        m_Results.Insert(0, item);
    }

    public void AddBlackmail(Npc npc, bool correct = false)
    {
        var reportResult = new ReportResult(0, correct, npc, string.Empty, string.Empty, BehaviourSingleton<TimeManager>.instance.DateTime, npc.apartment.number, ReportResult.RaportType.Blackmail);
        m_Results.Insert(0, reportResult);
    }

    public void CheckBlackmail(Npc npc, bool success, bool all = false)
    {
        // Pending blackmail results are matched by the NPC's save UID, so results restored from a
        // save are found too. Unless all is set, only the first match, the newest, is resolved.
        IEnumerable<ReportResult> reportResults = m_Results.Where(r => r.Type == ReportResult.RaportType.Blackmail && r.Pending && r.NpcId == SaveLoadManager.GetUID(npc.gameObject));
        if (!all)
        {
            reportResults = reportResults.Take(1);
        }
        reportResults.Modify(r =>
        {
            r.Success = success;
            OnCheckComplete(r);
        });
    }

    private void Update()
    {
        var onPoliceChecked = new Func<ReportResult, Action<bool, ReportResult.NpcPunishment>>(reportResult => (success, punishment) =>
        {
            reportResult.OnPoliceChecking(success, punishment);
            OnCheckComplete(reportResult);
            BehaviourSingleton<QuestManager>.instance.InvokeCondition<SendReportCondition>(new object[] { reportResult.npc, reportResult.evidences, success ? SendReportCondition.ReportState.Success : SendReportCondition.ReportState.Fail });
        });
        // Marking each result Processed before dispatch stops results that wait on police or an
        // NPC action from being dispatched again next frame. Loaded results start unprocessed, so
        // unfinished ones are dispatched again after a load.
        using (var enumerator = m_Results.Where(rr => !rr.Processed && !rr.Complete).GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                ReportResult report = enumerator.Current;
                report.Processed = true;
                switch (report.Type)
                {
                    case ReportResult.RaportType.Blackmail:
                        InventoryItem craftedItem = report.npc.Data.BlackmailCraftedItems.RandomElement();
                        InventoryItem payItem = !(craftedItem != null) ? BalanceSingleton<GameSettings>.instance.BlackmailPaidItem : craftedItem;
                        // A copy of the configured check action walks to the first WayPoint under
                        // the apartment's blackmail object, carrying the payment and whether the
                        // blackmail was correct. The result is not finished here.
                        NPCCheckBlackmailAction checkAction = Misc.InstantiateWithUniqueName(BalanceSingleton<GameSettings>.instance.CheckBlackmailAction);
                        checkAction.PayItem = payItem;
                        checkAction.WayPoints = new GameObject[]
                        {
                            report.npc.apartment.m_Blackmail.GetComponentsInChildren<WayPoint>().First().gameObject
                        };
                        checkAction.CorrectBlackmail = report.Success;
                        report.npc.ForceApplyAction(checkAction);
                        break;
                    case ReportResult.RaportType.Characteristic:
                        if (report.Success)
                        {
                            BehaviourSingleton<QuestManager>.instance.InvokeCondition<SendCharacteristicCondition>(new object[] { report.npc, report.evidences, -1 });
                        }
                        OnCheckComplete(report);
                        break;
                    case ReportResult.RaportType.Raport:
                        if (report.Success)
                        {
                            // Reports with actions lead to an arrest, through StartArrest for
                            // adults and StartArrestOnly for every other kind. The result succeeds
                            // only if the police call was not cancelled.
                            if (report.HasActions)
                            {
                                BehaviourSingleton<QuestManager>.instance.InvokeCondition<SendReportCondition>(new object[] { report.npc, report.evidences, SendReportCondition.ReportState.Send });

                                PoliceCall policeCall = report.npc.Data.NpcKind == NPCData.NPCKind.Adult ? (PoliceCall)BehaviourSingleton<Police>.instance.StartArrest(report.npc) : BehaviourSingleton<Police>.instance.StartArrestOnly(report.npc);
                                policeCall.CompleteCallback += c =>
                                {
                      report.Success = !c.Cancelled;
                                    OnCheckComplete(report);
                                    BehaviourSingleton<QuestManager>.instance.InvokeCondition<SendReportCondition>(new object[] { report.npc, report.evidences, report.Success ? SendReportCondition.ReportState.Success : SendReportCondition.ReportState.Fail });
                                };
                            }
                            else
                            {
                                // Evidence names are turned back into inventory items for an
                                // apartment search. The police decide the final outcome through
                                // onPoliceChecked.
                                InventoryItemBase[] items = new InventoryItemBase[report.evidences.Count()];
                                for (int i = 0; i < report.evidences.Count(); i++)
                                {
                                    items[i] = InventoryItemBase.FindItem(report.evidences[i]);
                                }
                                BehaviourSingleton<QuestManager>.instance.InvokeCondition<SendReportCondition>(new object[] { report.npc, report.evidences, SendReportCondition.ReportState.Send });
                                BehaviourSingleton<Police>.instance.StartReportSearch(report.apartment, report.npc, items, onPoliceChecked(report));
                            }
                        }
                        else
                        {
                                BehaviourSingleton<QuestManager>.instance.InvokeCondition<SendReportCondition>(new object[] { report.npc, report.evidences, SendReportCondition.ReportState.Fail });
                            OnCheckComplete(report);
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Clears Pending, notifies listeners, then moves money. A Raport gains ReportAward or loses
    /// ReportPenalty. A characteristic gains an award computed from its evidence count or loses
    /// CharacteristicPenalty. Blackmail moves no money here. Complete is set last, so listeners
    /// still see it as false.
    /// </summary>
    private void OnCheckComplete(ReportResult r)
    {
        r.Pending = false;
        if (CheckResultEventN != null)
            CheckResultEventN(r);
        switch (r.Type)
        {
            case ReportResult.RaportType.Raport:
                BehaviourSingleton<Funds>.instance.AddReportMoney(!r.Success ? -BalanceSingleton<GameSettings>.instance.ReportPenalty : BalanceSingleton<GameSettings>.instance.ReportAward);
                break;
            case ReportResult.RaportType.Characteristic:
                BehaviourSingleton<Funds>.instance.AddCharacteristicMoney(!r.Success ? -BalanceSingleton<GameSettings>.instance.CharacteristicPenalty : Characteristic.CalculateAward(r.evidences.Length));
                break;
        }

        r.Complete = true;
    }

    /// <summary>
    /// OnLoad reads these values back in exactly this order, so the two methods must change
    /// together.
    /// </summary>
    void SaveLoadHandler.OnSave(Queue<object> data)
    {
        data.Enqueue(reportNumber);
        data.Enqueue(characteristicNumber);
        data.Enqueue(m_Results.Count);

        foreach (ReportResult result in m_Results)
        {
            result.OnSave(data);
        }
    }

    void SaveLoadHandler.OnLoad(Queue<object> data)
    {
        reportNumber = (int)data.Dequeue();
        characteristicNumber = (int)data.Dequeue();
        // Each new result consumes its own fields from the queue. Appending keeps the saved
        // newest-first order.
        int count = (int)data.Dequeue();
        while (count-- > 0)
        {
            m_Results.Add(new ReportResult(data));
        }
    }

    string SaveLoadHandler.HandlerID()
    {
        return SaveLoadManager.GetUID(gameObject);
    }
}
