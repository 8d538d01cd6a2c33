// Prefab assets the data refers to by name, built on first use as Unity loads a referenced prefab.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class Prefabs
{
    public static UnityEngine.Object Make(string path, Type type)
    {
        switch (path)
        {
            // The icon a broken prop shows over it (GameSettings.m_BrokeIcon).
            case "broke_icon": return EngineLoop.MakeAsset(path, () => Kit.Image(null, path).gameObject);
            // A poster's picture, hung under a PosterController's Content.
            case "poster_prefab": return EngineLoop.MakeAsset(path, () => Kit.Go(path));
            // NPC actions' waypoint templates: an NPC goes to a WayPoint of the same name near it.
            case "wp_sofa": case "wp_wardrobe": case "wp_door": case "bus_stop": case "police_car": case "ambulance":
                return EngineLoop.MakeAsset(path, () =>
                {
                    var go = Kit.Go(path);
                    go.tag = "WayPoint";
                    go.With<WayPoint>();
                    return go;
                });
            default: return null;
        }
    }
}
