/*
 * Holds one submitted report against an NPC and scores it in Check, which returns a ReportResult
 * numbered by the caller. Check runs a fixed chain of tests and stops at the first failure,
 * appending that test's message token. A report is valid only when every test passes and the
 * evidence is proven. A valid report also strips the matching evidence from the dossier of every
 * roomer in the accused NPC's apartment.
 */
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
        string message = "$833 ";
        IEnumerable<Npc> all = Apartment.GetAllRoomers();
        // The accused must be a current roomer, matched by Data rather than by reference. A null
        // npc fails here before any of its members are read.
        if (npc == null || !all.Any(n => n.Data.Equals(npc.Data)))
        {
            message += "$13605";
        }
        else if (!LC.T(577).Equals(department))
        {
            message += "$838";
        }
        else if (apartment != npc.apartment.number)
        {
            message += "$834";
        }
        else if (npc.ArrestImmune)
        {
            message += !string.IsNullOrEmpty(npc.Data.ImmuneMessage) ? npc.Data.ImmuneMessage : "$9182";
        }
        else
        {
            Directive publishedDirective = BehaviourSingleton<Directives>.instance.publishedDirectives.FirstOrDefault(d => d.number == directive);
            if (publishedDirective == null)
            {
                message += "$839";
            }
            else if (!Misc.ToString(publishedDirective.Date, false).Equals(date))
            {
                message += "$840";
            }
            else
            {
                // Proof needs at least one item. Every item must concern the accused, and each
                // item's action or object must appear in the directive's forbidden lists, where a
                // null list counts as empty. An item with neither an action nor an object passes
                // the last two tests.
                bool proven = items.Length > 0;
                foreach (DossierItem item in items)
                {
                    if (item.Npc != npc)
                    {
                        proven = false;
                        break;
                    }
                    if (item.Action != null && (publishedDirective.ForbiddenActions ?? new Directive.ForbiddenAction[0]).FirstOrDefault(a => a.Action.name.Equals(item.Action.name)) == null)
                    {
                        proven = false;
                        break;
                    }
                    if (item.Item != null && (publishedDirective.ForbiddenObjects ?? new Directive.ForbiddenObject[0]).FirstOrDefault(i => item.Item.name.Equals(i.Object.name)) == null)
                    {
                        proven = false;
                        break;
                    }
                }
                if (proven)
                {
                    valid = true;
                    // Removes every dossier entry, across all roomers of the apartment, whose
                    // action or object name matches a submitted item.
                    npc.apartment.roomers.Modify(n => BehaviourSingleton<Dossier>.instance.GetDossier(n).RemoveAll(item => items.Any(i => i.Action != null && item.Action != null && i.Action.name == item.Action.name || i.Item != null && item.Item != null && i.Item.name == item.Item.name)));
                }
                else
                {
                    message += "$841";
                }
            }
        }
        // Each item contributes its object name, otherwise its action name, and items with neither
        // are dropped. Example: an action item followed by an object item gives two names in that
        // order, and hasActions becomes true.
        string[] evidences = items.Select(i =>
        {
            if (i.Item != null)
            {
                return i.Item.name;
            }
            return i.Action != null ? i.Action.name : null;
        }).Where(i => i != null).ToArray();
        bool hasActions = items.Any(i => i.Action != null);
        return new ReportResult(num, valid, npc, department, message, BehaviourSingleton<TimeManager>.instance.DateTime, apartment, ReportResult.RaportType.Raport, evidences, ReportResult.NpcPunishment.Arrest, hasActions);
    }
}
