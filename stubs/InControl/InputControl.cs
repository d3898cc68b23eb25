// Stand-in for InControl's controls (OneAxisInputControl, InputControl, TwoAxisInputControl): this frame's and last frame's value and state.
using UnityEngine;

namespace InControl
{
    public class OneAxisInputControl
    {
        float thisValue, lastValue;
        bool thisState, lastState;

        public float StateThreshold = 0f;
        public float LowerDeadZone = 0f;
        public float UpperDeadZone = 1f;
        public ulong UpdateTick { get; private set; }
        public float LastChangeTime { get; private set; }

        /// <summary>
        /// In this stub every read may run the whole frame's update first. InControl's controls
        /// just return what the manager last committed.
        /// </summary>
        static void Refresh() { InputManager.EnsureUpdated(); }

        public float Value { get { Refresh(); return thisValue; } }
        public bool State { get { Refresh(); return thisState; } }
        public bool WasPressed { get { Refresh(); return thisState && !lastState; } }
        public bool WasReleased { get { Refresh(); return !thisState && lastState; } }
        public bool HasChanged { get { Refresh(); return thisState != lastState || thisValue != lastValue; } }
        internal float RawNow => thisValue;
        internal bool HasChangedRaw => thisState != lastState || thisValue != lastValue;

        internal void Commit(float raw, ulong tick)
        {
            lastValue = thisValue; lastState = thisState;
            thisValue = ApplyDeadZone(raw);
            thisState = Mathf.Abs(thisValue) > StateThreshold;
            if (thisValue != lastValue || thisState != lastState) LastChangeTime = Time.realtimeSinceStartup;
            UpdateTick = tick;
        }

        internal void ClearState() { thisValue = lastValue = 0f; thisState = lastState = false; }

        float ApplyDeadZone(float v)
        {
            if (LowerDeadZone <= 0f && UpperDeadZone >= 1f) return v;
            float a = Mathf.Abs(v);
            if (a <= LowerDeadZone) return 0f;
            return Mathf.Sign(v) * Mathf.Clamp01((a - LowerDeadZone) / Mathf.Max(UpperDeadZone - LowerDeadZone, 1e-5f));
        }

        public static implicit operator float(OneAxisInputControl c) => c == null ? 0f : c.Value;
    }

    public class InputControl : OneAxisInputControl
    {
        public static readonly InputControl Null = new InputControl(InputControlType.None);
        public InputControlType Target { get; }
        public InputControl(InputControlType target) { Target = target; }
    }

    public class TwoAxisInputControl
    {
        public float LowerDeadZone = 0f;
        public float UpperDeadZone = 1f;
        public float StateThreshold = 0f;
        public OneAxisInputControl X { get; } = new OneAxisInputControl();
        public OneAxisInputControl Y { get; } = new OneAxisInputControl();
        public OneAxisInputControl Left { get; } = new OneAxisInputControl();
        public OneAxisInputControl Right { get; } = new OneAxisInputControl();
        public OneAxisInputControl Up { get; } = new OneAxisInputControl();
        public OneAxisInputControl Down { get; } = new OneAxisInputControl();
        Vector2 thisValue, lastValue;
        bool thisState, lastState;

        static void Refresh() { InputManager.EnsureUpdated(); }

        public Vector2 Value { get { Refresh(); return thisValue; } }
        public bool State { get { Refresh(); return thisState; } }
        public bool IsPressed => State;
        public bool HasChanged { get { Refresh(); return thisState != lastState || thisValue != lastValue; } }

        // Circular dead zone: magnitudes below LowerDeadZone read 0, above UpperDeadZone read 1, and the vector is never longer than 1.
        internal void Commit(float x, float y, ulong tick)
        {
            var v = new Vector2(x, y);
            float m = v.magnitude;
            if (m <= LowerDeadZone || m == 0f) v = Vector2.zero;
            else v = v / m * Mathf.Clamp01((m - LowerDeadZone) / Mathf.Max(UpperDeadZone - LowerDeadZone, 1e-5f));
            lastValue = thisValue; lastState = thisState;
            thisValue = v;
            thisState = v.magnitude > StateThreshold;
            X.Commit(v.x, tick); Y.Commit(v.y, tick);
            Left.Commit(Mathf.Max(0f, -v.x), tick); Right.Commit(Mathf.Max(0f, v.x), tick);
            Down.Commit(Mathf.Max(0f, -v.y), tick); Up.Commit(Mathf.Max(0f, v.y), tick);
        }

        internal void ClearState()
        {
            thisValue = lastValue = Vector2.zero; thisState = lastState = false;
            X.ClearState(); Y.ClearState(); Left.ClearState(); Right.ClearState(); Up.ClearState(); Down.ClearState();
        }

        public static implicit operator Vector2(TwoAxisInputControl c) => c == null ? Vector2.zero : c.Value;
    }
}
