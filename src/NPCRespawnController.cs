/*
 * Keeps a list of NpcAd entries, each wrapping a group of npcs, which other code adds, removes and
 * reads through ads. On save it writes the ad count, then for each ad the npc names and the rented
 * flag. OnLoad reads them back in that same order and matches the names to scene npcs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NPCRespawnController : BehaviourSingleton<NPCRespawnController>, SaveLoadHandler
{
    public Transform[] AllNpcs;

    List<NpcAd> m_NpcAds = new List<NpcAd>();

    #region MyRegion

    public IEnumerable<NpcAd> ads { get { return m_NpcAds; } }

    #endregion

    void Start ()
    {
    }

    public void AddToList(Npc[] _npc)
    {
        m_NpcAds.Add(new NpcAd(_npc));
    }

    public void RemFromList(NpcAd _ad)
    {
        m_NpcAds.Remove(_ad);
    }

    public void RemFromList(Npc[] _npc)
    {
        // Removes each ad whose npcs all have Data equal to some entry of _npc; an ad with no npcs
        // also matches and is removed.
        m_NpcAds.RemoveAll(ad => 
        {
            foreach (var n in ad.Npc)
            {
                if (!_npc.Any(_n => _n.Data.Equals(n.Data)))
                    return false;
            }

            return true;
        });
    }

    void SaveLoadHandler.OnSave(Queue<object> data)
    {
        data.Enqueue(m_NpcAds.Count);

        foreach (NpcAd _ad in m_NpcAds)
        {
            data.Enqueue(_ad.Npc.Select(npc => npc.name).ToList());
            data.Enqueue(_ad.rented);
        }
    }

    void SaveLoadHandler.OnLoad(Queue<object> data)
    {
        // Loading replaces the list rather than merging with it.
        m_NpcAds.Clear();

        var _npcs = Misc.GetAllObjectsInScene<Npc>();

        // Queue order must match OnSave exactly: the count first, then names and the rented flag
        // for each ad.
        var count = (int)data.Dequeue();

        for (int i = 0; i < count; i++)
        {
            var _names = (List<string>)data.Dequeue();

            // The join follows the order of the names. Names with no scene match are dropped, and
            // a name shared by several scene npcs yields each of them.
            var _result = _names.Join
                (
                    _npcs,
                    name => name,
                    npc => npc.name,
                    (name, npc) => npc
                );

            var _ad = new NpcAd(_result.ToArray());
            _ad.rented = (bool)data.Dequeue();

            m_NpcAds.Add(_ad);
        }
    }

    string SaveLoadHandler.HandlerID()
    {
        return SaveLoadManager.GetUID(gameObject);
    }
    
}
