// Stand-in for UnityEngine.EventSystems: the event system (selection, UI raycasts), event data, handler interfaces,
// ExecuteEvents and EventTrigger. No input module: the host sends pointer events through PointerInput.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();
        [SerializeField] int m_DragThreshold = 10;
        [NonSerialized] GameObject m_Selected;
        [NonSerialized] bool m_Selecting;

        /// <summary>The first enabled event system.</summary>
        public static EventSystem current { get { s_Systems.RemoveAll(s => !s); return s_Systems.FirstOrDefault(); } }
        public int pixelDragThreshold { get => m_DragThreshold; set => m_DragThreshold = value; }
        public GameObject currentSelectedGameObject => m_Selected;

        protected override void OnEnable() => s_Systems.Add(this);
        protected override void OnDisable() => s_Systems.Remove(this);
        void LateUpdate() => Graphic.RebuildDirty();

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_Selecting) { Debug.LogError("Attempting to select " + selected + " while already selecting an object."); return; }
            if (selected == m_Selected) return;
            m_Selecting = true;
            ExecuteEvents.Execute(m_Selected, pointer, ExecuteEvents.deselectHandler);
            m_Selected = selected;
            ExecuteEvents.Execute(m_Selected, pointer, ExecuteEvents.selectHandler);
            m_Selecting = false;
        }

        /// <summary>The raycast-target graphics under eventData.position, topmost first (a later canvas sorting order, then later in the hierarchy, is on top).</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            var hits = FindObjectsOfType<Graphic>().Where(g => g.raycastTarget && g.canvas && RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, eventData.position))
                .Select(g => (g, key: HierarchyKey(g.transform))).ToList();
            hits.Sort((a, b) => -Compare(a.key, b.key));
            foreach (var (g, _) in hits)
                raycastResults.Add(new RaycastResult { gameObject = g.gameObject, worldPosition = g.transform.position });
        }

        static List<int> HierarchyKey(Transform t)
        {
            var key = new List<int>();
            Canvas top = null;
            for (; t != null; t = t.parent)
            {
                key.Insert(0, t.GetSiblingIndex());
                top = t.GetComponent<Canvas>() ?? top;
            }
            key.Insert(0, top ? top.sortingOrder : 0);
            return key;
        }

        static int Compare(List<int> a, List<int> b)
        {
            for (int i = 0; i < a.Count && i < b.Count; i++)
                if (a[i] != b[i]) return a[i].CompareTo(b[i]);
            return a.Count.CompareTo(b.Count);
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
        public InputButton button { get; set; }
        public int clickCount { get; set; }
        public bool dragging { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public Vector3 worldPosition;
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, d) => h.OnPointerEnter((PointerEventData)d);
        public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (h, d) => h.OnPointerExit((PointerEventData)d);
        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, d) => h.OnPointerDown((PointerEventData)d);
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, d) => h.OnPointerUp((PointerEventData)d);
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, d) => h.OnPointerClick((PointerEventData)d);
        public static EventFunction<IBeginDragHandler> beginDragHandler { get; } = (h, d) => h.OnBeginDrag((PointerEventData)d);
        public static EventFunction<IDragHandler> dragHandler { get; } = (h, d) => h.OnDrag((PointerEventData)d);
        public static EventFunction<IEndDragHandler> endDragHandler { get; } = (h, d) => h.OnEndDrag((PointerEventData)d);
        public static EventFunction<IDropHandler> dropHandler { get; } = (h, d) => h.OnDrop((PointerEventData)d);
        public static EventFunction<ISelectHandler> selectHandler { get; } = (h, d) => h.OnSelect(d);
        public static EventFunction<IDeselectHandler> deselectHandler { get; } = (h, d) => h.OnDeselect(d);

        static IEnumerable<T> Handlers<T>(GameObject go) where T : IEventSystemHandler =>
            go == null || !go.activeInHierarchy ? Enumerable.Empty<T>()
                : go.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled);

        /// <summary>Calls the handler on each enabled component of target that implements it; an exception is logged.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var list = Handlers<T>(target).ToList();
            foreach (var h in list)
            {
                try { functor(h, eventData); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return list.Count > 0;
        }

        /// <summary>Executes on the first object from root upwards that handles the event, and returns it.</summary>
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            var go = GetEventHandler<T>(root);
            if (go != null) Execute(go, eventData, callbackFunction);
            return go;
        }

        static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler => Handlers<T>(go).Any();

        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (var t = root != null ? root.transform : null; t != null; t = t.parent)
                if (CanHandleEvent<T>(t.gameObject)) return t.gameObject;
            return null;
        }
    }

    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Select = 9, Deselect, BeginDrag = 13, EndDrag }

    /// <summary>Calls the entries' events for the pointer and selection events it receives.</summary>
    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler,
        IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler, ISelectHandler, IDeselectHandler
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }
        [Serializable] public class Entry { public EventTriggerType eventID = EventTriggerType.PointerClick; public TriggerEvent callback = new TriggerEvent(); }

        [SerializeField] List<Entry> m_Delegates = new List<Entry>();
        public List<Entry> triggers { get => m_Delegates; set => m_Delegates = value; }

        void Fire(EventTriggerType id, BaseEventData data) { foreach (var e in m_Delegates.ToList()) if (e.eventID == id) e.callback.Invoke(data); }
        public virtual void OnPointerEnter(PointerEventData eventData) => Fire(EventTriggerType.PointerEnter, eventData);
        public virtual void OnPointerExit(PointerEventData eventData) => Fire(EventTriggerType.PointerExit, eventData);
        public virtual void OnPointerDown(PointerEventData eventData) => Fire(EventTriggerType.PointerDown, eventData);
        public virtual void OnPointerUp(PointerEventData eventData) => Fire(EventTriggerType.PointerUp, eventData);
        public virtual void OnPointerClick(PointerEventData eventData) => Fire(EventTriggerType.PointerClick, eventData);
        public virtual void OnBeginDrag(PointerEventData eventData) => Fire(EventTriggerType.BeginDrag, eventData);
        public virtual void OnDrag(PointerEventData eventData) => Fire(EventTriggerType.Drag, eventData);
        public virtual void OnEndDrag(PointerEventData eventData) => Fire(EventTriggerType.EndDrag, eventData);
        public virtual void OnDrop(PointerEventData eventData) => Fire(EventTriggerType.Drop, eventData);
        public virtual void OnSelect(BaseEventData eventData) => Fire(EventTriggerType.Select, eventData);
        public virtual void OnDeselect(BaseEventData eventData) => Fire(EventTriggerType.Deselect, eventData);
    }
}
