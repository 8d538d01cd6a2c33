using System;
using System.Collections;
using System.Collections.Generic;

public enum ObservableCollectionEvent
{
    Added,
    Removed,
    Cleared,
    Replaced
}

public interface IObservableCollection : IEnumerable
{
    event Action<ObservableCollectionEvent, object[]> ChangedEvent;

    int IndexOf(object item);
}

public interface IObservableCollection<T> : IObservableCollection, IEnumerable<T>
{
    event Action<ObservableCollectionEvent, T[]> ChangedEventT;
}
