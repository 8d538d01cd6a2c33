// Stand-in's host-side pointer (not a Unity API): sends the events Unity's input module sends for a mouse
// hover, click or drag, so that the host can play the UI like a player, and lists the texts a player would see.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public static class PointerInput
    {
        static List<GameObject> s_Hovered = new List<GameObject>();
        static GameObject s_LastPress;
        static float s_LastPressTime;
        static int s_Clicks;

        /// <summary>Active, enabled texts on an enabled canvas whose renderer is not faded out, and that are not empty.</summary>
        public static IEnumerable<Text> VisibleTexts() =>
            Object.FindObjectsOfType<Text>().Where(t => t.canvas && t.canvasRenderer.GetAlpha() > 0 && t.text.Length > 0);

        /// <summary>The centre of a UI object's rect on screen; for other objects where the main camera sees them (their collider's centre).</summary>
        public static Vector2 ScreenPoint(GameObject go)
        {
            var at = go.GetComponent<Collider>() is Collider body && body.enabled ? body.bounds.center : go.transform.position;
            if (!(go.transform is RectTransform rt)) return Camera.main ? (Vector2)Camera.main.WorldToScreenPoint(at) : Input.mousePosition;
            var c = new Vector3[4];
            rt.GetWorldCorners(c);
            return (c[0] + c[2]) / 2;
        }

        static PointerEventData Data(GameObject over, PointerEventData.InputButton button)
        {
            var pos = over ? ScreenPoint(over) : (Vector2)Input.mousePosition;
            Input.mousePosition = pos;
            var hit = new RaycastResult { gameObject = over, worldPosition = over ? over.transform.position : Vector3.zero };
            return new PointerEventData(EventSystem.current) { position = pos, pressPosition = pos, button = button, pointerCurrentRaycast = hit, pointerPressRaycast = hit };
        }

        /// <summary>Moves the pointer onto target (null: off everything): exit to the objects left, enter to target and its parents not yet under it.</summary>
        public static void Hover(GameObject target)
        {
            var data = Data(target, PointerEventData.InputButton.Left);
            var now = new List<GameObject>();
            for (var t = target ? target.transform : null; t != null; t = t.parent) now.Add(t.gameObject);
            foreach (var go in s_Hovered.Except(now).ToList()) ExecuteEvents.Execute(go, data, ExecuteEvents.pointerExitHandler);
            foreach (var go in now.Except(s_Hovered).ToList()) ExecuteEvents.Execute(go, data, ExecuteEvents.pointerEnterHandler);
            s_Hovered = now;
        }

        static GameObject Press(GameObject target, PointerEventData data)
        {
            var es = EventSystem.current;
            if (es && ExecuteEvents.GetEventHandler<ISelectHandler>(target) != es.currentSelectedGameObject) es.SetSelectedGameObject(null, data);
            var press = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler) ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            s_Clicks = press == s_LastPress && Time.unscaledTime - s_LastPressTime < 0.3f ? s_Clicks + 1 : 1;
            s_LastPress = press; s_LastPressTime = Time.unscaledTime;
            data.clickCount = s_Clicks;
            return press;
        }

        /// <summary>Hovers, presses and releases on target: pointer enter/down/up/click as Unity sends them (two clicks in one frame are a double click).</summary>
        public static void Click(GameObject target, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
        {
            Hover(target);
            var data = Data(target, button);
            var press = Press(target, data);
            ExecuteEvents.Execute(press, data, ExecuteEvents.pointerUpHandler);
            if (press != null && press == ExecuteEvents.GetEventHandler<IPointerClickHandler>(target))
                ExecuteEvents.Execute(press, data, ExecuteEvents.pointerClickHandler);
        }

        /// <summary>
        /// Drags from one object onto another with the left button held: down, begin drag and drag on from; a frame with
        /// the pointer over to; then up, drop on to and end drag. Runs two frames (EngineLoop.Step).
        /// </summary>
        public static void Drag(GameObject from, GameObject to)
        {
            Hover(from);
            Input.SetKey(KeyCode.Mouse0, true);
            EngineLoop.Step();
            var data = Data(from, PointerEventData.InputButton.Left);
            var press = Press(from, data);
            var drag = ExecuteEvents.GetEventHandler<IDragHandler>(from);
            Hover(to);
            var over = Data(to, PointerEventData.InputButton.Left);
            data.position = over.position;
            data.pointerCurrentRaycast = over.pointerCurrentRaycast;
            ExecuteEvents.Execute(drag, data, ExecuteEvents.beginDragHandler);
            data.dragging = true;
            ExecuteEvents.Execute(drag, data, ExecuteEvents.dragHandler);
            EngineLoop.Step();
            Input.SetKey(KeyCode.Mouse0, false);
            ExecuteEvents.Execute(press, data, ExecuteEvents.pointerUpHandler);
            if (drag != null) ExecuteEvents.ExecuteHierarchy(to, data, ExecuteEvents.dropHandler);
            ExecuteEvents.Execute(drag, data, ExecuteEvents.endDragHandler);
            data.dragging = false;
            EngineLoop.Step();
        }
    }
}
