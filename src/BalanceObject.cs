using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Base class for all balance object. All balance text files for configuration will use subsidiary classes of this base class.
/// This allow to add to all files some methods or fields easily.
/// </summary>
public class BalanceObject : FullInspector.BaseScriptableObject
{
    public static bool operator ==(BalanceObject a, BalanceObject b)
    {
        if (ReferenceEquals(a, null))
            return ReferenceEquals(b, null);

        return a.Equals(b);
    }

    public static bool operator !=(BalanceObject a, BalanceObject b)
    {
        return !(a == b);
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
            return false;

        var other = obj as BalanceObject;
        return other && Equals(other);
    }

    public bool Equals(BalanceObject obj)
    {
        return obj && name == obj.name;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    public static T Find<T>(string id) where T : BalanceObject
    {
        //Get all loaded objects of type T
        var objs = Resources.FindObjectsOfTypeAll<T>();
        //Find object with the same ID
        var resultObject = objs.FirstOrDefault(i => i.name.Equals(id));
        //If nothing was found, load it from Resources
        if (!resultObject) resultObject = Resources.Load<T>(id);

        return resultObject;
    }
}

public class BalanceSingleton<T> : BalanceObject where T : BalanceSingleton<T>
{
    protected override void OnEnable()
    {
        base.OnEnable();

        instance = (T) this;
    }

    public static T instance { get; private set; }

    public virtual void Init()
    {
    }
}
