/*
 * Strategies for picking a partner npc. NPCFindTarget filters available npcs bound to the current
 * apartment by kind, gender and family. NPCFindRoomer takes the first other roomer of the npc's
 * own apartment. NPCPersistenTarget takes the first npc anywhere whose Data equals a set NPCData.
 */
using FullInspector;
using System.Linq;
using UnityEngine;

public abstract class NPCTarget
{
    public abstract Npc FindNpc(Npc npc);
}

public class NPCFindTarget : NPCTarget
{
    public bool Man = true;
    public bool Woman = true;

    public bool Child;
    public bool Animal;

    [InspectorComment("WARNING! Family filter applies to all")]
    public bool Family;

    public override Npc FindNpc(Npc npc)
    {
        // Without a current apartment there are no candidates.
        if (npc == null || npc.CurrentApatment == null) return null;

        Npc[] npcs = npc.CurrentApatment.GetBoundedNpcs().Where(n => n != npc && n.IsAvailable())
                                                         .Where(n => !Family || npc.apartment != null && npc.apartment.roomers.Contains(n))
                                                         .Where(n => ((Man && n.Data.NpcKind == NPCData.NPCKind.Adult && n.Data.Gender == NPCData.NPCGender.Man) ||
                                                                      (Woman && n.Data.NpcKind == NPCData.NPCKind.Adult && n.Data.Gender == NPCData.NPCGender.Woman) ||
                                                                      (Child && n.Data.NpcKind == NPCData.NPCKind.Child) ||
                                                                      (Animal && n.Data.NpcKind == NPCData.NPCKind.Animal)))
                                                         .ToArray();

        return npcs.RandomElement();
    }
}

public class NPCFindRoomer : NPCTarget
{
    public override Npc FindNpc(Npc npc)
    {
        if (npc == null || npc.apartment == null) return null;

        // Null when the npc is the only roomer.
        var _target = npc.apartment.roomers.FirstOrDefault(n => n != npc);

        return _target;
    }
}

public class NPCPersistenTarget : NPCTarget
{
    public NPCData NPCTarget;

    public override Npc FindNpc(Npc npc)
    {
        return Npc.GetAllNpcs().FirstOrDefault(n => n.Data.Equals(NPCTarget));
    }
}
