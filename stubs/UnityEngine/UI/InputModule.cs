// Stand-in for UnityEngine.EventSystems' BaseInputModule and StandaloneInputModule (Unity cannot be had here): Input's touches raycast the UI and become pointer down, up, click and drag events, as Unity's touch processing sends them.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    [RequireComponent(typeof(EventSystem))]
    public abstract class BaseInputModule : UIBehaviour
    {
        protected EventSystem eventSystem { get { return GetComponent<EventSystem>(); } }

        public abstract void Process();

        public virtual bool IsPointerOverGameObject(int pointerId) { return false; }
    }

    public class StandaloneInputModule : BaseInputModule
    {
        const int ClickPointerId = -100;

        readonly Dictionary<int, PointerEventData> _pointers = new Dictionary<int, PointerEventData>();
        GameObject _clicked;

        public override void Process()
        {
            // Only touches are handled in this stub, unlike Unity's module, which falls back to
            // the mouse when there are no touches and also sends update, move, submit and cancel
            // events to the selected object.
            for (int i = 0; i < Input.touchCount; i++)
            {
                bool pressed, released;
                var pointer = GetTouchPointerEventData(Input.GetTouch(i), out pressed, out released);
                ProcessTouchPress(pointer, pressed, released);
                if (!released)
                {
                    ProcessMove(pointer);
                    ProcessDrag(pointer);
                }
                else RemovePointerData(pointer);
            }
        }

        // The touch's pointer data, raycast at its position; pressed on its first frame, released when it ends.
        protected PointerEventData GetTouchPointerEventData(Touch input, out bool pressed, out bool released)
        {
            PointerEventData data;
            bool created = !_pointers.TryGetValue(input.fingerId, out data);
            if (created)
            {
                data = new PointerEventData(eventSystem) { pointerId = input.fingerId, position = input.position };
                _pointers[input.fingerId] = data;
            }
            data.Reset();
            pressed = created || input.phase == TouchPhase.Began;
            released = input.phase == TouchPhase.Ended || input.phase == TouchPhase.Canceled;
            data.delta = pressed ? Vector2.zero : input.position - data.position;
            data.position = input.position;
            data.pointerCurrentRaycast = Raycast(data);
            return data;
        }

        protected void RemovePointerData(PointerEventData data) { _pointers.Remove(data.pointerId); }

        RaycastResult Raycast(PointerEventData data)
        {
            var results = new List<RaycastResult>();
            eventSystem.RaycastAll(data, results);
            return results.Count > 0 ? results[0] : new RaycastResult();
        }

        protected virtual void ProcessMove(PointerEventData pointerEvent)
        {
            // This stub only records the object under the pointer, whereas Unity's module also
            // sends pointer enter and exit events to the objects the pointer enters and leaves.
            pointerEvent.pointerEnter = pointerEvent.pointerCurrentRaycast.gameObject;
        }

        protected virtual void ProcessTouchPress(PointerEventData pointerEvent, bool pressed, bool released)
        {
            var currentOverGo = pointerEvent.pointerCurrentRaycast.gameObject;
            if (pressed)
            {
                pointerEvent.eligibleForClick = true;
                pointerEvent.delta = Vector2.zero;
                pointerEvent.dragging = false;
                pointerEvent.pressPosition = pointerEvent.position;
                DeselectIfSelectionChanged(currentOverGo);
                pointerEvent.pointerEnter = currentOverGo;

                var newPressed = ExecuteEvents.ExecuteHierarchy(currentOverGo, pointerEvent, ExecuteEvents.pointerDownHandler);
                if (newPressed == null) newPressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(currentOverGo);
                pointerEvent.pointerPress = newPressed;
                pointerEvent.rawPointerPress = currentOverGo;

                pointerEvent.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(currentOverGo);
                if (pointerEvent.pointerDrag != null) ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.initializePotentialDrag);
            }
            if (released)
            {
                ExecuteEvents.Execute(pointerEvent.pointerPress, pointerEvent, ExecuteEvents.pointerUpHandler);
                var clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(currentOverGo);
                if (pointerEvent.pointerPress == clickHandler && pointerEvent.eligibleForClick && clickHandler != null)
                {
                    _clicked = clickHandler;
                    ExecuteEvents.Execute(clickHandler, pointerEvent, ExecuteEvents.pointerClickHandler);
                }
                pointerEvent.eligibleForClick = false;
                pointerEvent.pointerPress = null;
                pointerEvent.rawPointerPress = null;
                // No drop event is sent on release in this stub, whereas Unity sends one up the
                // hierarchy from the object under the pointer before ending a drag.
                if (pointerEvent.pointerDrag != null && pointerEvent.dragging)
                    ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.endDragHandler);
                pointerEvent.dragging = false;
                pointerEvent.pointerDrag = null;
                pointerEvent.pointerEnter = null;
            }
        }

        // Dragging starts once the pointer has moved pixelDragThreshold from where it was pressed; it cancels the click.
        protected virtual void ProcessDrag(PointerEventData pointerEvent)
        {
            if (!pointerEvent.IsPointerMoving() || pointerEvent.pointerDrag == null) return;
            if (!pointerEvent.dragging)
            {
                float threshold = eventSystem.pixelDragThreshold;
                if ((pointerEvent.pressPosition - pointerEvent.position).sqrMagnitude < threshold * threshold) return;
                ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.beginDragHandler);
                pointerEvent.dragging = true;
            }
            if (pointerEvent.pointerPress != pointerEvent.pointerDrag)
            {
                ExecuteEvents.Execute(pointerEvent.pointerPress, pointerEvent, ExecuteEvents.pointerUpHandler);
                pointerEvent.eligibleForClick = false;
                pointerEvent.pointerPress = null;
                pointerEvent.rawPointerPress = null;
            }
            ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.dragHandler);
        }

        // Pressing anything but the selected Selectable (or one inside it) clears the selection.
        void DeselectIfSelectionChanged(GameObject currentOverGo)
        {
            GameObject selectable = null;
            for (var t = currentOverGo == null ? null : currentOverGo.transform; t != null && selectable == null; t = t.parent)
            {
                var s = t.GetComponent<Selectable>();
                if (s != null && s.isActiveAndEnabled) selectable = t.gameObject;
            }
            if (selectable != eventSystem.currentSelectedGameObject) eventSystem.SetSelectedGameObject(null);
        }

        // A touch that is on screen this frame is raycast where it is; otherwise the pointer's last known target.
        public override bool IsPointerOverGameObject(int pointerId)
        {
            // This stub raycasts a touch that is on screen this frame afresh, unlike Unity, which
            // answers only from the pointer data kept by its last processing.
            for (int i = 0; i < Input.touchCount; i++)
            {
                var touch = Input.GetTouch(i);
                if (touch.fingerId == pointerId)
                    return Raycast(new PointerEventData(eventSystem) { pointerId = pointerId, position = touch.position }).gameObject != null;
            }
            PointerEventData last;
            return _pointers.TryGetValue(pointerId, out last) && last.pointerEnter != null;
        }

        // EventSystem.Click: a press and release at the centre of target, if the raycast there reaches it; true if it clicked or set a slider.
        internal bool Click(GameObject target)
        {
            var rt = target.transform as RectTransform;
            if (rt == null) return false;
            var corners = new Vector3[4];
            rt.GetWorldCorners(corners);
            var data = new PointerEventData(eventSystem) { pointerId = ClickPointerId, position = (corners[0] + corners[2]) * 0.5f };
            var hit = Raycast(data);
            if (hit.gameObject == null) return false;
            var handler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(hit.gameObject);
            if (!hit.gameObject.transform.IsChildOf(target.transform) && (handler == null || handler != ExecuteEvents.GetEventHandler<IPointerClickHandler>(target))) return false;
            var selectable = handler == null ? null : handler.GetComponent<Selectable>();
            bool interactable = selectable == null || selectable.IsInteractable();
            data.pointerCurrentRaycast = hit;
            _clicked = null;
            ProcessTouchPress(data, true, false);
            var slider = data.pointerPress == null ? null : data.pointerPress.GetComponent<Slider>();
            ProcessTouchPress(data, false, true);
            bool clicked = _clicked != null || slider != null && slider.IsInteractable();
            _clicked = null;
            return clicked && interactable;
        }
    }
}
