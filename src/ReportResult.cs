/*
 * Records one report, characteristic or blackmail outcome, built either from live data or from a
 * save queue. New results start Pending and unprocessed; ReportChecker marks them Processed when
 * dispatched and Complete when finished. OnSave and the Queue constructor mirror each other field
 * for field. Pending and Processed are not saved and are rebuilt on load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ReportResult
{
    public ReportResult.RaportType Type;
    public int Number;
    public bool Success;
    public bool Pending;
    public string NpcId;
    public bool HasActions;
    public string Department;
    public string Date;
    public int ApartmentNum;
    public bool Processed;
    public bool Complete;
    public string[] Evidences;
    public ReportResult.NpcPunishment Punishment;
    private string m_Message;
    private Npc m_Npc;

    public ReportResult()
    {
    }

    public ReportResult(int num, bool success, Npc npc, string department, string message, DateTime date, int apartmentNum, ReportResult.RaportType type)
        : this(num, success, npc, department, message, date, apartmentNum, type, new string[0])
    {
    }

    public ReportResult(int num, bool success, Npc npc, string department, string message, DateTime date, int apartmentNum, ReportResult.RaportType type, string[] evidences, ReportResult.NpcPunishment _punishment = ReportResult.NpcPunishment.None, bool hasActions = false)
    {
        this.Pending = true;
        this.Number = num;
        this.Success = success;
        // The NPC is kept both as a save UID, which is written to saves, and as a live reference,
        // which is not.
        this.NpcId = SaveLoadManager.GetUID(npc.gameObject);
        this.Department = department;
        this.m_Message = message;
        this.Date = Misc.ToString(date, false);
        this.ApartmentNum = apartmentNum;
        this.Type = type;
        this.HasActions = hasActions;
        this.Processed = false;
        this.Complete = false;
        this.Punishment = _punishment;
        this.Evidences = evidences;
        this.m_Npc = npc;
    }

    public ReportResult(Queue<object> data)
    {
        this.Number = (int)data.Dequeue();
        this.Success = (bool)data.Dequeue();
        this.NpcId = (string)data.Dequeue();
        this.Department = (string)data.Dequeue();
        this.m_Message = (string)data.Dequeue();
        this.Date = (string)data.Dequeue();
        this.ApartmentNum = (int)data.Dequeue();
        this.Type = (ReportResult.RaportType)data.Dequeue();
        this.HasActions = (bool)data.Dequeue();
        // Loaded results always count as unprocessed, and as pending exactly when they are not
        // complete.
        this.Processed = false;
        this.Complete = (bool)data.Dequeue();
        this.Punishment = (ReportResult.NpcPunishment)data.Dequeue();
        this.Evidences = (string[])data.Dequeue();
        this.Pending = !this.Complete;
        // The live NPC is found again by UID among scene objects. With no match it stays null.
        this.m_Npc = Misc.GetAllObjectsInScene<Npc>().FirstOrDefault(n => SaveLoadManager.GetUID(n.gameObject) == this.NpcId);
    }

    public string NpcName => this.npc.GetName();

    /// <summary>
    /// The message is a string of space-separated tokens. Each token is translated on its own, and
    /// the translations are joined with no separator.
    /// </summary>
    public string Message => this.m_Message.Split(new char[1] { ' ' }).Select(n => LC.T(n, false)).Aggregate((n1, n2) => n1 + n2);

    public Npc npc => this.m_Npc;

    /// <summary>
    /// ApartmentNum serves directly as an index into the list of all apartments.
    /// </summary>
    public Apartment apartment => Apartment.GetAllApartments()[this.ApartmentNum];

    public string[] evidences => this.Evidences;

    public string shortMessage
    {
        get
        {
            // Chooses a localized template by result type and fills it with the NPC's name.
            int textId = 0;
            switch (this.Type)
            {
                case ReportResult.RaportType.Raport:
                    textId = 823;
                    break;
                case ReportResult.RaportType.Characteristic:
                    textId = 598;
                    break;
                case ReportResult.RaportType.Blackmail:
                    textId = 824;
                    break;
            }
            return string.Format(LC.T(textId), this.npc.GetName());
        }
    }

    /// <summary>
    /// Receives the police outcome before ReportChecker finishes the result.
    /// </summary>
    public void OnPoliceChecking(bool success, ReportResult.NpcPunishment _punishment = ReportResult.NpcPunishment.None)
    {
        this.Success = success;
        this.Punishment = _punishment;
    }

    /// <summary>
    /// The field order must match the Queue constructor exactly.
    /// </summary>
    public void OnSave(Queue<object> data)
    {
        data.Enqueue(this.Number);
        data.Enqueue(this.Success);
        data.Enqueue(this.NpcId);
        data.Enqueue(this.Department);
        data.Enqueue(this.m_Message);
        data.Enqueue(this.Date);
        data.Enqueue(this.ApartmentNum);
        data.Enqueue(this.Type);
        data.Enqueue(this.HasActions);
        data.Enqueue(this.Complete);
        data.Enqueue(this.Punishment);
        data.Enqueue(this.Evidences);
    }

    public enum RaportType
    {
        Raport,
        Characteristic,
        Blackmail,
    }

    public enum NpcPunishment
    {
        None,
        Arrest,
        Penalty,
    }
}
