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

    public int reportNumber { get; private set; }

    public int characteristicNumber { get; private set; }

    private void Awake()
    {
        SaveLoadManager.Handle(this);
    }

    private void Start()
    {
    }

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
        var func = new Func<ReportResult, Action<bool, ReportResult.NpcPunishment>>(reportResult => (res, np) =>
        {
            reportResult.OnPoliceChecking(res, np);
            OnCheckComplete(reportResult);
            BehaviourSingleton<QuestManager>.instance.InvokeCondition<SendReportCondition>(new object[] { reportResult.npc, reportResult.evidences, res ? SendReportCondition.ReportState.Success : SendReportCondition.ReportState.Fail });
        });
        using (var enumerator = m_Results.Where(rr => !rr.Processed && !rr.Complete).GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                ReportResult reportResult2 = enumerator.Current;
                reportResult2.Processed = true;
                switch (reportResult2.Type)
                {
                    case ReportResult.RaportType.Blackmail:
                        InventoryItem inventoryItem = reportResult2.npc.Data.BlackmailCraftedItems.RandomElement();
                        InventoryItem payItem = !(inventoryItem != null) ? BalanceSingleton<GameSettings>.instance.BlackmailPaidItem : inventoryItem;
                        NPCCheckBlackmailAction npccheckBlackmailAction = Misc.InstantiateWithUniqueName(BalanceSingleton<GameSettings>.instance.CheckBlackmailAction);
                        npccheckBlackmailAction.PayItem = payItem;
                        npccheckBlackmailAction.WayPoints = new GameObject[]
                        {
                            reportResult2.npc.apartment.m_Blackmail.GetComponentsInChildren<WayPoint>().First().gameObject
                        };
                        npccheckBlackmailAction.CorrectBlackmail = reportResult2.Success;
                        reportResult2.npc.ForceApplyAction(npccheckBlackmailAction);
                        break;
                    case ReportResult.RaportType.Characteristic:
                        if (reportResult2.Success)
                        {
                            BehaviourSingleton<QuestManager>.instance.InvokeCondition<SendCharacteristicCondition>(new object[] { reportResult2.npc, reportResult2.evidences, -1 });
                        }
                        OnCheckComplete(reportResult2);
                        break;
                    case ReportResult.RaportType.Raport:
                        if (reportResult2.Success)
                        {
                            if (reportResult2.HasActions)
                            {
                                BehaviourSingleton<QuestManager>.instance.InvokeCondition<SendReportCondition>(new object[] { reportResult2.npc, reportResult2.evidences, SendReportCondition.ReportState.Send });

                                PoliceCall policeCall = reportResult2.npc.Data.NpcKind == NPCData.NPCKind.Adult ? (PoliceCall)BehaviourSingleton<Police>.instance.StartArrest(reportResult2.npc) : BehaviourSingleton<Police>.instance.StartArrestOnly(reportResult2.npc);
                                policeCall.CompleteCallback += c =>
                                {
                      reportResult2.Success = !c.Cancelled;
                                    OnCheckComplete(reportResult2);
                                    BehaviourSingleton<QuestManager>.instance.InvokeCondition<SendReportCondition>(new object[] { reportResult2.npc, reportResult2.evidences, reportResult2.Success ? SendReportCondition.ReportState.Success : SendReportCondition.ReportState.Fail });
                                };
                            }
                            else
                            {
                                InventoryItemBase[] items = new InventoryItemBase[reportResult2.evidences.Count()];
                                for (int i = 0; i < reportResult2.evidences.Count(); i++)
                                {
                                    items[i] = InventoryItemBase.FindItem(reportResult2.evidences[i]);
                                }
                                BehaviourSingleton<QuestManager>.instance.InvokeCondition<SendReportCondition>(new object[] { reportResult2.npc, reportResult2.evidences, SendReportCondition.ReportState.Send });
                                BehaviourSingleton<Police>.instance.StartReportSearch(reportResult2.apartment, reportResult2.npc, items, func(reportResult2));
                            }
                        }
                        else
                        {
                                BehaviourSingleton<QuestManager>.instance.InvokeCondition<SendReportCondition>(new object[] { reportResult2.npc, reportResult2.evidences, SendReportCondition.ReportState.Fail });
                            OnCheckComplete(reportResult2);
                        }
                        break;
                }
            }
        }
    }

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
        int num = (int)data.Dequeue();
        while (num-- > 0)
        {
            m_Results.Add(new ReportResult(data));
        }
    }

    string SaveLoadHandler.HandlerID()
    {
        return SaveLoadManager.GetUID(gameObject);
    }
}
