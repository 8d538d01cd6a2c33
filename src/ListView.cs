/*
 * Builds one child view per data item under this transform, either once from a plain enumerable
 * (Fill, Append, Insert) or kept in step with an observable collection (SetDataSource). Each view
 * is instantiated from a prefab and parented here. A typed init callback fills it in, and a hidden
 * metadata component records the item it shows. GetItem matches views to items through that
 * metadata, and the removal and reordering paths depend on it. Clear must run before binding a new
 * source so that the old subscription and the old views are dropped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

[DisallowMultipleComponent]
public class ListView: MonoBehaviour {
    public GameObject m_ItemPrefab;

    /// <summary>
    /// These three fields are set together by SetDataSource and are used by the private
    /// CreateItem(object) whenever the bound collection raises ChangedEvent.
    /// </summary>
    private IObservableCollection m_DataSource;
    private Type m_ItemType;
    private Action<object, object> m_InitMethod;
    private bool m_IsGrouped;

    /// <summary>
    /// Counts every child transform, including views scheduled by Destroy that Unity has not
    /// removed yet.
    /// </summary>
    public int Length
    {
        get { return transform.childCount; }
    }

    public void SetDataSource<ItemViewT, ItemT>(IObservableCollection list, GameObject itemPrefab, Action<ItemViewT,ItemT> initMethod)
    {
        m_ItemPrefab = itemPrefab;
        this.SetDataSource(list, initMethod);
    }

    /// <summary>
    /// Unbinds and destroys the previous views, creates one view per current item in enumeration
    /// order, and only then subscribes. The init callback is wrapped with casts so it can run on
    /// untyped objects later. When grouped is true, Removed events leave the views in place.
    /// </summary>
    public void SetDataSource<ItemViewT,ItemT>(IObservableCollection list, Action<ItemViewT,ItemT> initMethod, bool grouped = false)
    {
        Clear();

        m_DataSource = list;
        m_ItemType = typeof(ItemViewT);
        m_InitMethod = (view, item) => { initMethod((ItemViewT)view, (ItemT)item); };
        m_IsGrouped = grouped;

        foreach (var item in list)
        {
            CreateItem(item);
        }

        m_DataSource.ChangedEvent += OnDataSourceChanged;
    }

    private void OnDestroy()
    {
        // Returns early unless the data source is a UnityEngine.Object that still exists. The
        // second test uses Unity's overloaded truth check, which is false for a destroyed object
        // even though the reference is not null.
        if (!(m_DataSource is UnityEngine.Object) || !(m_DataSource as UnityEngine.Object))
        {
            return; // Mono Null reference hacks
        }

        m_DataSource.ChangedEvent -= OnDataSourceChanged;
    }

    /// <summary>
    /// Fill list view with data.
    /// </summary>
    /// <typeparam name="ItemViewT">Type of prefab component that has to be initialized.</typeparam>
    /// <typeparam name="ItemT">Type of data model.</typeparam>
    /// <param name="list">Data model.</param>
    /// <param name="itemPrefab">List view item prefab.</param>
    /// <param name="initMethod">Method to initialize single item.</param>
    public void Fill<ItemViewT, ItemT>(IEnumerable list, GameObject itemPrefab, Action<ItemViewT,ItemT> initMethod)
    {
        Clear();
        this.Append(list, itemPrefab, initMethod);
    }

    public void Append<ItemViewT, ItemT>(IEnumerable list, Action<ItemViewT,ItemT> initMethod)
    {
        this.Append(list, m_ItemPrefab, initMethod);
    }

    /// <summary>
    /// Unlike SetDataSource, this does not subscribe to anything. The views it adds reflect the
    /// list only as it was at the time of the call.
    /// </summary>
    public void Append<ItemViewT, ItemT>(IEnumerable list, GameObject itemPrefab, Action<ItemViewT,ItemT> initMethod)
    {
        Action<object, object> initViewAction = (view, item) => { initMethod((ItemViewT)view, (ItemT)item); };
        foreach (var item in list)
        {
            var go = CreateItem(itemPrefab);
            var itemView = go.GetComponent(typeof(ItemViewT));
            initViewAction(itemView, item);
            go.AddComponent<ListViewItemMetadata>().metadata = item;
        }
    }

    public void Insert<ItemViewT, ItemT>(ItemT item, Action<ItemViewT,ItemT> initMethod) where ItemViewT : Component
    {
        var go = this.CreateItem(m_ItemPrefab);
        // CreateItem returns null once this ListView has been destroyed, and in that case nothing
        // is initialised.
        if (go)
        {
            var itemView = go.GetComponent<ItemViewT> ();
            initMethod (itemView, item);
            go.AddComponent<ListViewItemMetadata>().metadata = item;
        }
    }

    /// <summary>
    /// Fill list view with data.
    /// </summary>
    /// <typeparam name="ItemViewT">Type of prefab component that has to be initialized.</typeparam>
    /// <typeparam name="ItemT">Type of data model.</typeparam>
    /// <param name="list">Data model.</param>
    /// <param name="initMethod">Method to initialize single item.</param>
    public void Fill<ItemViewT, ItemT> (IEnumerable list, Action<ItemViewT,ItemT> initMethod)
    {
        Clear();
        this.Fill(list, m_ItemPrefab, initMethod);
    }

    public void ClearDataSource()
    {
        if (m_DataSource != null)
        {
            m_DataSource.ChangedEvent -= OnDataSourceChanged;
            m_DataSource = null;
            m_ItemType = null;
        }
    }

    /// <summary>
    /// Passing false to SetParent keeps the prefab's local layout values instead of preserving its
    /// world position. The scale is then forced to 1.
    /// </summary>
    public void InsertItem(GameObject o)
    {
        o.transform.SetParent(transform, false);
        o.transform.localScale = new Vector3(1, 1, 1);
    }

    public GameObject CreateItem(GameObject prefab = null)
    {
        if (!this)
        {
            return null;
        }

        // A null prefab falls back to m_ItemPrefab. The instance is activated, so an inactive
        // template prefab still produces visible items.
        var newItem = Instantiate(prefab == null ? m_ItemPrefab : prefab);
        newItem.SetActive(true);
        InsertItem(newItem);

        return newItem;
    }

    public T CreateItem<T>(GameObject prefab = null)
    {
        var go = CreateItem(prefab);
        return go != null ? go.GetComponent<T>() : default(T);
    }

    public void Clear()
    {
        ClearDataSource();
        RemoveAllItems();
    }

    /// <summary>
    /// On Added, the views are created at the end first. Each is then moved to its item's index in
    /// the source. For example, with views a and b, inserting c at index 0 creates c third and then
    /// moves it to sibling 0. Cleared destroys the views but keeps the subscription.
    /// </summary>
    private void OnDataSourceChanged(ObservableCollectionEvent operation, object[] objects)
    {
        switch (operation)
        {
            case ObservableCollectionEvent.Added:
                foreach (var item in objects)
                {
                    CreateItem(item);
                }
                foreach (var item in objects)
                {
                    var listIndex = m_DataSource.IndexOf(item);
                    var child = GetItem(item);
                    if (child != null)
                    {
                        child.SetSiblingIndex(listIndex);
                    }
                }
                break;

            case ObservableCollectionEvent.Removed:
                if (m_IsGrouped)
                {
                    break;
                }
                foreach (var item in objects)
                {
                    RemoveItem(item);
                }
                break;

            case ObservableCollectionEvent.Cleared:
                RemoveAllItems();
                break;
        }
    }

    private void CreateItem(object item)
    {
        // Relies on m_ItemPrefab and the item type stored by SetDataSource. The view is found with
        // GetComponent by the runtime type.
        var go = CreateItem(m_ItemPrefab);
        var itemView = go.GetComponent(m_ItemType);
        m_InitMethod(itemView, item);
        go.AddComponent<ListViewItemMetadata>().metadata = item;
    }

    /// <summary>
    /// Removes the view of given item and refreshes the GridLayoutGroup if there is one
    /// </summary>
    /// <param name="item">Item to remove</param>
    public void RemoveItem(object item)
    {
        var view = GetItem(item);

        if (view != null)
        {
            // Destroy only takes effect at the end of the frame. Detaching the view first drops it
            // from the children immediately, so the grid relayout below and any later GetItem
            // calls no longer see it.
            view.parent = null;
            Destroy(view.gameObject);
        }

        var gridLayoutGroup = GetComponent<GridLayoutGroup>();
        if (gridLayoutGroup != null)
        {
            gridLayoutGroup.CalculateLayoutInputHorizontal();
            gridLayoutGroup.CalculateLayoutInputVertical();
            gridLayoutGroup.SetLayoutHorizontal();
            gridLayoutGroup.SetLayoutVertical();
        }
    }

    /// <summary>
    /// Returns Transform of GameObject which contains ListViewItemMetadata with given item or null.
    /// </summary>
    /// <param name="item">Item.</param>
    public Transform GetItem(object item)
    {
        // Returns the first child whose metadata equals the item, using the item's Equals method.
        // Views for equal items therefore resolve to the earliest sibling.
        for (var i = 0; i < transform.childCount; i++)
        {
            var child = transform.GetChild(i);
            var metadata = child.GetComponent<ListViewItemMetadata>();
            if (metadata != null && (item.Equals(metadata.metadata)))
            {
                return child;
            }
        }

        return null;
    }

    private void RemoveAllItems()
    {
        // The children are collected before Destroy is called. They remain attached until the end
        // of the frame, so Length and GetItem still see them until then.
        var children = new List<GameObject>();

        foreach (Transform child in transform)
        {
            children.Add(child.gameObject);
        }

        children.ForEach(child => Destroy(child));
    }

    private class ListViewItemMetadata : MonoBehaviour
    {
        public object metadata;
    }
}
