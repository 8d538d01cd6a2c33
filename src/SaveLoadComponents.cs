/*
 * Records and restores, as one dictionary from type name to flag, the enabled state of this
 * object's components whose types have an enabled property.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(SaveLoadHandler))]
public class SaveLoadComponents : MonoBehaviour
{
    public string[] ComponentsNames;

    public void OnSave(Queue<object> data)
    {
        // Only types whose short names appear in ComponentsNames are saved.
        var components = GetComponents<Component>().Where(c => c.GetType().GetProperty("enabled") != null && ComponentsNames.Contains(c.GetType().Name));
        var dict = components.ToDictionary(c => c.GetType().Name, c => (bool)c.GetType().GetProperty("enabled").GetValue(c, null));
        data.Enqueue(dict);
    }

    public void OnLoad(Queue<object> data)
    {
        var dict = (Dictionary<string, bool>)data.Dequeue();
        var components = GetComponents<Component>().Where(c => c.GetType().GetProperty("enabled") != null);
        // On load only the saved names count. Names with no matching component are dropped by the
        // join, and components missing from the dictionary keep their state.
        var results = dict.Keys.Join(components, c => c, c => c.GetType().Name, (key, inner) => inner);
        results.Modify(c => c.GetType().GetProperty("enabled").SetValue(c, dict[c.GetType().Name], null));
    }
}
