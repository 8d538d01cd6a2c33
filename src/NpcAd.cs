using UnityEngine;

/// <summary>
/// Контроллер рекламы, который берет на себя Npc
/// </summary>
public class NpcAd
{
    public NpcAd(Npc[] npcs)
    {
        Npc = npcs;
    }


    /// <summary>
    /// Npc связанные с этой рекламой
    /// </summary>
    public Npc[] Npc { get; private set; }

    public bool rented { get; set; }

    public void Update()
    {


    }

}
