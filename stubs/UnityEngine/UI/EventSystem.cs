// Stand-in for UnityEngine.EventSystems (Unity cannot be had here): the EventSystem with its UI raycast over overlay canvases, event data, handler interfaces and ExecuteEvents; Click lets the host and tests tap a UI object.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }

        public bool used { get; private set; }
        public void Use() { used = true; }
        public void Reset() { used = false; }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { pointerId = -1; }

        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public bool eligibleForClick { get; set; }
        public bool dragging { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public GameObject pointerPress { get; set; }

        public bool IsPointerMoving() { return delta.sqrMagnitude > 0f; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public int depth;
        public int sortingOrder;
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, e) => h.OnPointerDown((PointerEventData)e);
        public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, e) => h.OnPointerUp((PointerEventData)e);
        public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, e) => h.OnPointerClick((PointerEventData)e);
        public static readonly EventFunction<IInitializePotentialDragHandler> initializePotentialDrag = (h, e) => h.OnInitializePotentialDrag((PointerEventData)e);
        public static readonly EventFunction<IBeginDragHandler> beginDragHandler = (h, e) => h.OnBeginDrag((PointerEventData)e);
        public static readonly EventFunction<IDragHandler> dragHandler = (h, e) => h.OnDrag((PointerEventData)e);
        public static readonly EventFunction<IEndDragHandler> endDragHandler = (h, e) => h.OnEndDrag((PointerEventData)e);

        // The target's active and enabled components of type T.
        static List<T> Handlers<T>(GameObject target)
        {
            var list = new List<T>();
            if (target == null || !target.activeInHierarchy) return list;
            foreach (var c in target.GetComponents<Component>())
            {
                var b = c as Behaviour;
                if (c is T && (b == null || b.isActiveAndEnabled)) list.Add((T)(object)c);
            }
            return list;
        }

        // Calls functor on each handler of the target; a handler's exception is logged and the rest still run.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var handlers = Handlers<T>(target);
            foreach (var handler in handlers)
            {
                try { functor(handler, eventData); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return handlers.Count > 0;
        }

        // Executes on the first object from root upwards that handles the event; returns it.
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (var t = root == null ? null : root.transform; t != null; t = t.parent)
                if (Execute(t.gameObject, eventData, callbackFunction)) return t.gameObject;
            return null;
        }

        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (var t = root == null ? null : root.transform; t != null; t = t.parent)
                if (Handlers<T>(t.gameObject).Count > 0) return t.gameObject;
            return null;
        }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_EventSystems = new List<EventSystem>();

        [SerializeField] int m_DragThreshold = 5;
        GameObject m_CurrentSelected;

        // The first enabled EventSystem; only it processes input.
        public static EventSystem current { get { return s_EventSystems.Count > 0 ? s_EventSystems[0] : null; } }

        public int pixelDragThreshold { get { return m_DragThreshold; } }
        public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }

        public BaseInputModule currentInputModule
        {
            get
            {
                foreach (var module in GetComponents<BaseInputModule>())
                    if (module.isActiveAndEnabled) return module;
                return null;
            }
        }

        public void SetSelectedGameObject(GameObject selected) { m_CurrentSelected = selected; }

        protected override void OnEnable()
        {
            base.OnEnable();
            s_EventSystems.Add(this);
        }

        protected override void OnDisable()
        {
            s_EventSystems.Remove(this);
            base.OnDisable();
        }

        void Update()
        {
            if (current != this) return;
            var module = currentInputModule;
            if (module != null) module.Process();
        }

        public bool IsPointerOverGameObject(int pointerId)
        {
            var module = currentInputModule;
            return module != null && module.IsPointerOverGameObject(pointerId);
        }

        // Every raycast target Graphic under an enabled overlay canvas whose rectangle holds the pointer's position,
        // not under a CanvasGroup that blocks no raycasts nor outside an enabled RectMask2D; topmost first: higher
        // sortingOrder, then the later canvas, then later in the hierarchy.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            var hits = new List<KeyValuePair<int, RaycastResult>>();
            int canvasIndex = 0;
            foreach (var go in EngineLoop.SceneObjects())
            {
                var canvas = go.GetComponent<Canvas>();
                if (canvas == null || !canvas.isActiveAndEnabled || !canvas.isRootCanvas) continue;
                int depth = 0;
                canvasIndex++;
                Collect(go, eventData.position, canvas.sortingOrder, canvasIndex, false, false, ref depth, hits);
            }
            hits.Sort((a, b) =>
            {
                if (a.Value.sortingOrder != b.Value.sortingOrder) return b.Value.sortingOrder.CompareTo(a.Value.sortingOrder);
                if (a.Key != b.Key) return b.Key.CompareTo(a.Key);
                return b.Value.depth.CompareTo(a.Value.depth);
            });
            foreach (var hit in hits) raycastResults.Add(hit.Value);
        }

        static void Collect(GameObject go, Vector2 point, int order, int canvasIndex, bool blocked, bool clipped, ref int depth, List<KeyValuePair<int, RaycastResult>> hits)
        {
            if (!go.activeSelf) return;
            var rt = go.transform as RectTransform;
            foreach (var c in go.GetComponents<Component>())
            {
                var nested = c as Canvas;
                if (nested != null && !nested.enabled) return;
                var group = c as CanvasGroup;
                if (group != null && group.enabled && !group.blocksRaycasts) blocked = true;
                var mask = c as RectMask2D;
                if (mask != null && mask.enabled && rt != null && !RectTransformUtility.RectangleContainsScreenPoint(rt, point)) clipped = true;
            }
            foreach (var graphic in go.GetComponents<Graphic>())
            {
                if (!graphic.enabled) continue;
                depth++;
                if (graphic.raycastTarget && !blocked && !clipped && rt != null && RectTransformUtility.RectangleContainsScreenPoint(rt, point))
                    hits.Add(new KeyValuePair<int, RaycastResult>(canvasIndex, new RaycastResult { gameObject = go, depth = depth, sortingOrder = order }));
            }
            foreach (Transform child in go.transform)
                Collect(child.gameObject, point, order, canvasIndex, blocked, clipped, ref depth, hits);
        }

        // Taps target as a player would, at the centre of its rectangle, through the current input module: pointer
        // down, up and click go to whatever the UI raycast finds there. False (and nothing sent) when the tap would not
        // reach target (inactive, covered, no raycast target under it, no EventSystem or module enabled); false too
        // when no click handler ran or the clicked Selectable is not interactable.
        public static bool Click(GameObject target)
        {
            var es = current;
            var module = es == null ? null : es.currentInputModule as StandaloneInputModule;
            return module != null && target != null && target.activeInHierarchy && module.Click(target);
        }

        // Click on the active GameObject of that name in the running scene.
        public static bool Click(string name)
        {
            var target = GameObject.Find(name);
            return target != null && Click(target);
        }
    }
}
