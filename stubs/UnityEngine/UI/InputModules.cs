// Stand-in for Unity's BaseInputModule and PointerInputModule: module hooks the EventSystem drives, plus mouse pointer processing over the raycasters.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// The EventSystem drives a module through activate, update and Process. The pointer module
    /// raycasts the mouse position each frame, picks the first hit, and turns button and movement
    /// changes into enter/exit, down/up/click, drag, drop and scroll events sent through
    /// ExecuteEvents, keeping one reused PointerEventData between frames.
    /// </summary>
    [RequireComponent(typeof(EventSystem))]
    public abstract class BaseInputModule : UIBehaviour
    {
        protected List<RaycastResult> m_RaycastResultCache = new List<RaycastResult>();
        private AxisEventData m_AxisEventData;
        private BaseEventData m_BaseEventData;
        private EventSystem m_EventSystem;

        protected EventSystem eventSystem
        {
            get { if (m_EventSystem == null) m_EventSystem = GetComponent<EventSystem>(); return m_EventSystem; }
        }

        /// <summary>
        /// Unity's OnEnable also calls UpdateModules on the EventSystem so the new module is picked
        /// up; this stub only caches the EventSystem.
        /// </summary>
        protected override void OnEnable() { base.OnEnable(); m_EventSystem = GetComponent<EventSystem>(); }

        public abstract void Process();
        public virtual bool ShouldActivateModule() => enabled && gameObject.activeInHierarchy;
        public virtual void DeactivateModule() { }
        public virtual void ActivateModule() { }
        public virtual void UpdateModule() { }
        public virtual bool IsModuleSupported() => true;

        protected static RaycastResult FindFirstRaycast(List<RaycastResult> candidates)
        {
            foreach (RaycastResult r in candidates) if (r.gameObject != null) return r;
            return new RaycastResult();
        }

        protected static MoveDirection DetermineMoveDirection(float x, float y, float deadZone)
        {
            if (x * x + y * y < deadZone * deadZone) return MoveDirection.None;
            if (Mathf.Abs(x) > Mathf.Abs(y)) return x > 0 ? MoveDirection.Right : MoveDirection.Left;
            return y > 0 ? MoveDirection.Up : MoveDirection.Down;
        }

        protected static GameObject FindCommonRoot(GameObject g1, GameObject g2)
        {
            if (g1 == null || g2 == null) return null;
            for (Transform t1 = g1.transform; t1 != null; t1 = t1.parent)
                for (Transform t2 = g2.transform; t2 != null; t2 = t2.parent)
                    if (t1 == t2) return t1.gameObject;
            return null;
        }

        protected void HandlePointerExitAndEnter(PointerEventData currentPointerData, GameObject newEnterTarget)
        {
            if (newEnterTarget == null || currentPointerData.pointerEnter == null)
            {
                foreach (GameObject h in currentPointerData.hovered.ToArray()) ExecuteEvents.Execute(h, currentPointerData, ExecuteEvents.pointerExitHandler);
                currentPointerData.hovered.Clear();
                if (newEnterTarget == null) { currentPointerData.pointerEnter = null; return; }
            }
            if (currentPointerData.pointerEnter == newEnterTarget && newEnterTarget) return;
            GameObject commonRoot = FindCommonRoot(currentPointerData.pointerEnter, newEnterTarget);
            if (currentPointerData.pointerEnter != null)
                for (Transform t = currentPointerData.pointerEnter.transform; t != null; t = t.parent)
                {
                    if (commonRoot != null && commonRoot.transform == t) break;
                    ExecuteEvents.Execute(t.gameObject, currentPointerData, ExecuteEvents.pointerExitHandler);
                    currentPointerData.hovered.Remove(t.gameObject);
                }
            currentPointerData.pointerEnter = newEnterTarget;
            if (newEnterTarget != null)
                for (Transform t = newEnterTarget.transform; t != null && t.gameObject != commonRoot; t = t.parent)
                {
                    ExecuteEvents.Execute(t.gameObject, currentPointerData, ExecuteEvents.pointerEnterHandler);
                    currentPointerData.hovered.Add(t.gameObject);
                }
        }

        protected virtual AxisEventData GetAxisEventData(float x, float y, float moveDeadZone)
        {
            if (m_AxisEventData == null) m_AxisEventData = new AxisEventData(eventSystem);
            m_AxisEventData.moveVector = new Vector2(x, y);
            m_AxisEventData.moveDir = DetermineMoveDirection(x, y, moveDeadZone);
            return m_AxisEventData;
        }

        protected virtual BaseEventData GetBaseEventData()
        {
            if (m_BaseEventData == null) m_BaseEventData = new BaseEventData(eventSystem);
            return m_BaseEventData;
        }
    }

    // Mouse (left button) pointer handling as Unity's PointerInputModule/StandaloneInputModule do it: hover enter/exit,
    // down/up/click, drag, scroll, selection change on press. A subclass calls ProcessMouseEvent() from Process().
    public abstract class PointerInputModule : BaseInputModule
    {
        public const int kMouseLeftId = -1;
        private PointerEventData m_Mouse;
        private Vector2 m_LastMousePosition;

        /// <summary>
        /// Only the left button is tracked here; Unity's module builds pointer data for the right
        /// and middle buttons too.
        /// </summary>
        protected PointerEventData GetMousePointerEventData()
        {
            bool created = m_Mouse == null;
            if (created) m_Mouse = new PointerEventData(eventSystem) { pointerId = kMouseLeftId };
            Vector2 pos = Input.mousePosition;
            m_Mouse.delta = created ? Vector2.zero : pos - m_LastMousePosition;
            m_Mouse.position = pos;
            m_Mouse.scrollDelta = Input.mouseScrollDelta;
            m_LastMousePosition = pos;
            m_Mouse.button = PointerEventData.InputButton.Left;
            eventSystem.RaycastAll(m_Mouse, m_RaycastResultCache);
            m_Mouse.pointerCurrentRaycast = FindFirstRaycast(m_RaycastResultCache);
            m_RaycastResultCache.Clear();
            return m_Mouse;
        }

        protected void DeselectIfSelectionChanged(GameObject currentOverGo, BaseEventData pointerEvent)
        {
            if (ExecuteEvents.GetEventHandler<ISelectHandler>(currentOverGo) != eventSystem.currentSelectedGameObject)
                eventSystem.SetSelectedGameObject(null, pointerEvent);
        }

        protected void ProcessMouseEvent()
        {
            PointerEventData pe = GetMousePointerEventData();
            GameObject over = pe.pointerCurrentRaycast.gameObject;
            if (Input.GetMouseButtonDown(0)) Press(pe, over);
            if (Input.GetMouseButtonUp(0)) Release(pe, over);
            HandlePointerExitAndEnter(pe, over);
            if (Input.GetMouseButton(0)) ProcessDrag(pe);
            if (pe.IsScrolling()) ExecuteEvents.ExecuteHierarchy(ExecuteEvents.GetEventHandler<IScrollHandler>(over), pe, ExecuteEvents.scrollHandler);
        }

        private void Press(PointerEventData pe, GameObject over)
        {
            pe.eligibleForClick = true;
            pe.delta = Vector2.zero;
            pe.dragging = false;
            pe.useDragThreshold = true;
            pe.pressPosition = pe.position;
            pe.pointerPressRaycast = pe.pointerCurrentRaycast;
            DeselectIfSelectionChanged(over, pe);
            GameObject pressed = ExecuteEvents.ExecuteHierarchy(over, pe, ExecuteEvents.pointerDownHandler);
            if (pressed == null) pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            float time = Time.unscaledTime;
            pe.clickCount = pressed == pe.lastPress && time - pe.clickTime < 0.3f ? pe.clickCount + 1 : 1;
            pe.pointerPress = pressed;
            pe.rawPointerPress = over;
            pe.clickTime = time;
            pe.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(over);
            if (pe.pointerDrag != null) ExecuteEvents.Execute(pe.pointerDrag, pe, ExecuteEvents.initializePotentialDrag);
        }

        private void Release(PointerEventData pe, GameObject over)
        {
            ExecuteEvents.Execute(pe.pointerPress, pe, ExecuteEvents.pointerUpHandler);
            GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            if (pe.pointerPress != null && pe.pointerPress == clickHandler && pe.eligibleForClick)
                ExecuteEvents.Execute(pe.pointerPress, pe, ExecuteEvents.pointerClickHandler);
            else if (pe.pointerDrag != null && pe.dragging)
                ExecuteEvents.ExecuteHierarchy(over, pe, ExecuteEvents.dropHandler);
            pe.eligibleForClick = false;
            pe.pointerPress = null;
            pe.rawPointerPress = null;
            if (pe.pointerDrag != null && pe.dragging) ExecuteEvents.Execute(pe.pointerDrag, pe, ExecuteEvents.endDragHandler);
            pe.dragging = false;
            pe.pointerDrag = null;
        }

        private void ProcessDrag(PointerEventData pe)
        {
            // Unlike Unity, a locked cursor does not stop dragging here.
            if (!pe.IsPointerMoving() || pe.pointerDrag == null) return;
            if (!pe.dragging && (!pe.useDragThreshold || (pe.pressPosition - pe.position).sqrMagnitude >= eventSystem.pixelDragThreshold * eventSystem.pixelDragThreshold))
            {
                ExecuteEvents.Execute(pe.pointerDrag, pe, ExecuteEvents.beginDragHandler);
                pe.dragging = true;
            }
            if (!pe.dragging) return;
            if (pe.pointerPress != pe.pointerDrag)
            {
                ExecuteEvents.Execute(pe.pointerPress, pe, ExecuteEvents.pointerUpHandler);
                pe.eligibleForClick = false;
                pe.pointerPress = null;
                pe.rawPointerPress = null;
            }
            ExecuteEvents.Execute(pe.pointerDrag, pe, ExecuteEvents.dragHandler);
        }

        public override void DeactivateModule()
        {
            base.DeactivateModule();
            if (m_Mouse != null) HandlePointerExitAndEnter(m_Mouse, null);
            eventSystem.SetSelectedGameObject(null, GetBaseEventData());
        }
    }
}
