/*
 * Holds the string UID that SaveLoadManager.GetUID returns as a save handler's key.
 */
using UnityEngine;

public class UniqueIdentifierAttribute : PropertyAttribute
{
    public UniqueIdentifierAttribute()
    {
    }
}

public class UniqueId : MonoBehaviour
{
    [UniqueIdentifier]
    public string UID;

    void Update()
    {
    }
}
