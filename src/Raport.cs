using System;
using System.Collections.Generic;
using System.Linq;

public class Raport
{
    public Npc npc { get; private set; }

    public string department { get; private set; }

    public int apartment { get; private set; }

    public int directive { get; private set; }

    public string date { get; private set; }

    public DossierItem[] items { get; private set; }

    public Raport(Npc npc, string department, int apartment, int directive, string date, DossierItem[] items)
    {
        this.npc = npc;
        this.department = department;
        this.apartment = apartment;
        this.directive = directive;
        this.date = date;
        this.items = items;
    }

    public ReportResult Check(int num)
    {
        bool valid = false;
        string str = "$833 ";
        IEnumerable<Npc> all = Apartment.GetAllRoomers();
        if (npc == null || !all.Any(n => n.Data.Equals(npc.Data)))
        {
            str += "$13605";
        }
        else if (!LC.T(577).Equals(department))
        {
            str += "$838";
        }
        else if (apartment != npc.apartment.number)
        {
            str += "$834";
        }
        else if (npc.ArrestImmune)
        {
            str += !string.IsNullOrEmpty(npc.Data.ImmuneMessage) ? npc.Data.ImmuneMessage : "$9182";
        }
        else
        {
            Directive publishedDirective = BehaviourSingleton<Directives>.instance.publishedDirectives.FirstOrDefault(d => d.number == directive);
            if (publishedDirective == null)
            {
                str += "$839";
            }
            else if (!Misc.ToString(publishedDirective.Date, false).Equals(date))
            {
                str += "$840";
            }
            else
            {
                bool flag = items.Length > 0;
                foreach (DossierItem item in items)
                {
                    if (item.Npc != npc)
                    {
                        flag = false;
                        break;
                    }
                    if (item.Action != null && (publishedDirective.ForbiddenActions ?? new Directive.ForbiddenAction[0]).FirstOrDefault(a => a.Action.name.Equals(item.Action.name)) == null)
                    {
                        flag = false;
                        break;
                    }
                    if (item.Item != null && (publishedDirective.ForbiddenObjects ?? new Directive.ForbiddenObject[0]).FirstOrDefault(i => item.Item.name.Equals(i.Object.name)) == null)
                    {
                        flag = false;
                        break;
                    }
                }
                if (flag)
                {
                    valid = true;
                    npc.apartment.roomers.Modify(n => BehaviourSingleton<Dossier>.instance.GetDossier(n).RemoveAll(item => items.Any(i => i.Action != null && item.Action != null && i.Action.name == item.Action.name || i.Item != null && item.Item != null && i.Item.name == item.Item.name)));
                }
                else
                {
                    str += "$841";
                }
            }
        }
        string[] array = items.Select(i =>
        {
            if (i.Item != null)
            {
                return i.Item.name;
            }
            return i.Action != null ? i.Action.name : null;
        }).Where(i => i != null).ToArray();
        bool hasActions = items.Any(i => i.Action != null);
        return new ReportResult(num, valid, npc, department, str, BehaviourSingleton<TimeManager>.instance.DateTime, apartment, ReportResult.RaportType.Raport, array, ReportResult.NpcPunishment.Arrest, hasActions);
    }
}
