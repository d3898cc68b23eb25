// Stand-in for InControl's InControlInputModule: moves, submits and cancels the EventSystem's selection from InControl actions; mouse pointer events as the engine's PointerInputModule does.
using UnityEngine;
using UnityEngine.EventSystems;

namespace InControl
{
    public class InControlInputModule : PointerInputModule
    {
        public PlayerAction SubmitAction { get; set; }
        public PlayerAction CancelAction { get; set; }
        public PlayerTwoAxisAction MoveAction { get; set; }

        public InputControlType submitButton = InputControlType.Action1;
        public InputControlType cancelButton = InputControlType.Action2;
        public float analogMoveThreshold = 0.5f;
        public float moveRepeatFirstDuration = 0.8f;
        public float moveRepeatDelayDuration = 0.1f;
        public bool allowMouseInput = true;

        Vector2 lastMoveDirection;
        float nextMoveRepeatTime;

        // Without actions set, the active device's DPad or left stick (whichever is pushed further) moves.
        Vector2 MoveVector
        {
            get
            {
                if (MoveAction != null) return MoveAction.Value;
                var d = InputManager.ActiveDevice;
                Vector2 dpad = d.DPad.Value, stick = d.LeftStick.Value;
                return dpad.sqrMagnitude >= stick.sqrMagnitude ? dpad : stick;
            }
        }

        bool SubmitWasPressed => SubmitAction != null ? SubmitAction.WasPressed : InputManager.ActiveDevice.GetControl(submitButton).WasPressed;
        bool CancelWasPressed => CancelAction != null ? CancelAction.WasPressed : InputManager.ActiveDevice.GetControl(cancelButton).WasPressed;

        public override void Process()
        {
            if (eventSystem == null) return;
            // Only mouse pointer events are handled in this stub; InControl's own module also
            // processes touches when its allowTouchInput option is set.
            if (allowMouseInput) ProcessMouseEvent();
            var selected = eventSystem.currentSelectedGameObject;
            bool submit = SubmitWasPressed, cancel = CancelWasPressed;
            if (selected != null && submit) { ExecuteEvents.Execute(selected, GetBaseEventData(), ExecuteEvents.submitHandler); return; }
            if (selected != null && cancel) { ExecuteEvents.Execute(selected, GetBaseEventData(), ExecuteEvents.cancelHandler); return; }
            SendMoveEvent();
        }

        // One move when a direction is first pushed past analogMoveThreshold, then repeats while held: after
        // moveRepeatFirstDuration, then every moveRepeatDelayDuration (unscaled time, so paused menus move too).
        void SendMoveEvent()
        {
            Vector2 v = MoveVector;
            Vector2 dir = Vector2.zero;
            if (Mathf.Abs(v.x) > analogMoveThreshold || Mathf.Abs(v.y) > analogMoveThreshold)
                dir = Mathf.Abs(v.x) >= Mathf.Abs(v.y) ? new Vector2(Mathf.Sign(v.x), 0f) : new Vector2(0f, Mathf.Sign(v.y));
            float now = Time.unscaledTime;
            bool send = false;
            if (dir != Vector2.zero)
            {
                if (dir != lastMoveDirection) { send = true; nextMoveRepeatTime = now + moveRepeatFirstDuration; }
                else if (now >= nextMoveRepeatTime) { send = true; nextMoveRepeatTime = now + moveRepeatDelayDuration; }
            }
            lastMoveDirection = dir;
            var selected = eventSystem.currentSelectedGameObject;
            if (!send || selected == null) return;
            AxisEventData data = GetAxisEventData(dir.x, dir.y, 0.5f);
            ExecuteEvents.Execute(selected, data, ExecuteEvents.moveHandler);
        }
    }
}
