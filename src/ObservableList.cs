/*
 * Wraps a List<T> and raises a change event after every mutation, passing the kind of change and
 * the affected items as an array. ChangedEventT receives the typed array directly. ChangedEvent is
 * raised by reflection, once per subscriber, and only for subscribers whose target is a live Unity
 * object. Reads go straight to the inner list and raise no events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ObservableList<T> : IList<T>, IObservableCollection, IObservableCollection<T>
{
    public event Action<ObservableCollectionEvent, object[]> ChangedEvent;

    public event Action<ObservableCollectionEvent, T[]> ChangedEventT;

    List<T> m_List = new List<T>();

    public ObservableList()
    {
    }

    public void Add(T item)
    {
        m_List.Add(item);
        InvokeEvent(ObservableCollectionEvent.Added, item);
    }

    public void AddRange(T[] items)
    {
        m_List.AddRange(items);
        InvokeEvent(ObservableCollectionEvent.Added, items);
    }

    public void Clear()
    {
        m_List.Clear();
        // Cleared carries an empty array rather than the removed items, so listeners cannot tell
        // what was dropped.
        InvokeEvent(ObservableCollectionEvent.Cleared, new T[0]);
    }

    public bool Contains(T item)
    {
        return m_List.Contains(item);
    }

    public void CopyTo(T[] array, int arrayIndex)
    {
        m_List.CopyTo(array, arrayIndex);
    }
    
    public IEnumerator<T> GetEnumerator()
    {
        return m_List.GetEnumerator();
    }

    public int IndexOf(object item)
    {
        return IndexOf((T)item);
    }

    public int IndexOf(T item)
    {
        return m_List.IndexOf(item);
    }

    public void Insert(int index, T item)
    {
        m_List.Insert(index, item);
        // Insertion reports Added with no index, so listeners see it exactly as they see an
        // append.
        InvokeEvent(ObservableCollectionEvent.Added, item);
    }

    public bool Remove(T item)
    {
        var modified = m_List.Remove(item);
        // No event fires when the item was absent, so a failed Remove is silent.
        if (modified)
            InvokeEvent(ObservableCollectionEvent.Removed, item);
        return modified;
    }

    public T Find(Predicate<T> p)
    {
        return m_List.Find(p);
    }

    public void RemoveAt(int index)
    {
        // The item is read before removal so the Removed event can carry it; an out-of-range index
        // throws here, before anything changes.
        var item = m_List[index];
        m_List.RemoveAt(index);
        InvokeEvent(ObservableCollectionEvent.Removed, item);
    }

    public T this[int index]
    {
        get { return m_List[index]; }
        set
        {
            m_List[index] = value;
            // Replaced carries only the new value; the overwritten value is not reported.
            InvokeEvent(ObservableCollectionEvent.Replaced, value);
        }
    }

    public int Count
    {
        get { return m_List.Count; }
    }

    public bool IsReadOnly
    {
        get { return false; }
    }

    IEnumerator<T> IEnumerable<T>.GetEnumerator()
    {
        return m_List.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return m_List.GetEnumerator();
    }

    void InvokeEvent(ObservableCollectionEvent op, T[] items)
    {
        if (ChangedEventT != null)
        {
            ChangedEventT(op, items);
        }

        if (ChangedEvent != null)
        {
            var pars = new List<object>();
            pars.Add(op);
            pars.Add(items);

            // Each subscriber is invoked separately. Delegates with a static or non-Unity target,
            // or whose Unity object has been destroyed, are skipped because Unity's boolean
            // conversion is false for them.
            ChangedEvent
                .GetInvocationList()
                .Where(d => d.Target is UnityEngine.Object && d.Target as UnityEngine.Object)
                .Modify(d => d.DynamicInvoke(pars.ToArray()));
        }
    }

    void InvokeEvent(ObservableCollectionEvent op, T item)
    {
        InvokeEvent(op, new[] {item});
    }


    public void RemoveRange(IEnumerable<T> range)
    {
        foreach (var it in range)
        {
            // Goes through Remove, so one Removed event fires for each item actually found.
            Remove(it);
        }
    }
}
