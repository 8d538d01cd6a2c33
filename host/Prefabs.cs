// Prefab assets the data refers to by name, built on first use as Unity loads a referenced prefab.
using System;
using UnityEngine;

public static class Prefabs
{
    public static UnityEngine.Object Make(string path, Type type)
    {
        switch (path)
        {
            default: return null;
        }
    }
}
