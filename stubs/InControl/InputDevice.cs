// Stand-in for InControl's InputDevice: the stand-in pad (read from UnityEngine.FakeInput) or the Null device.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace InControl
{
    public class InputDevice
    {
        public static readonly InputDevice Null = new InputDevice("None", "", false);

        static readonly InputControlType[] Buttons =
        {
            InputControlType.Action1, InputControlType.Action2, InputControlType.Action3, InputControlType.Action4,
            InputControlType.LeftBumper, InputControlType.RightBumper, InputControlType.LeftStickButton, InputControlType.RightStickButton,
        };
        static readonly InputControlType[] CommandButtons =
        {
            InputControlType.Back, InputControlType.Start, InputControlType.Select, InputControlType.System, InputControlType.Options,
            InputControlType.Pause, InputControlType.Menu, InputControlType.Share, InputControlType.Home, InputControlType.View,
        };

        readonly Dictionary<InputControlType, InputControl> controls = new Dictionary<InputControlType, InputControl>();
        readonly bool readsPad;

        public string Name { get; }
        public string Meta { get; }
        public InputDeviceClass DeviceClass { get; }
        public InputDeviceStyle DeviceStyle { get; }
        public bool IsAttached { get; internal set; }
        public ulong LastChangeTick { get; private set; }
        public float LastChangeTime { get; private set; }
        public float VibrationLeft { get; private set; }
        public float VibrationRight { get; private set; }

        public TwoAxisInputControl LeftStick { get; } = new TwoAxisInputControl { LowerDeadZone = 0.2f, UpperDeadZone = 0.9f };
        public TwoAxisInputControl RightStick { get; } = new TwoAxisInputControl { LowerDeadZone = 0.2f, UpperDeadZone = 0.9f };
        public TwoAxisInputControl DPad { get; } = new TwoAxisInputControl();
        public InputControl AnyButton { get; } = new InputControl(InputControlType.None);
        public InputControl Command { get; } = new InputControl(InputControlType.Command);

        public InputDevice(string name, string meta = "", bool readsPad = true)
        {
            Name = name; Meta = meta ?? ""; this.readsPad = readsPad;
            DeviceClass = readsPad ? InputDeviceClass.Controller : InputDeviceClass.Unknown;
            // This stub always reports the pad as XboxOne style, while InControl takes the style
            // from the profile matched to the device.
            DeviceStyle = readsPad ? InputDeviceStyle.XboxOne : InputDeviceStyle.Unknown;
            foreach (InputControlType t in Enum.GetValues(typeof(InputControlType)))
                if (t != InputControlType.None && t != InputControlType.Command) controls[t] = new InputControl(t);
            controls[InputControlType.Command] = Command;
            foreach (var t in new[] { InputControlType.LeftTrigger, InputControlType.RightTrigger }) controls[t].StateThreshold = 0.1f;
        }

        public InputControl GetControl(InputControlType type) => controls.TryGetValue(type, out var c) ? c : InputControl.Null;

        public InputControl Action1 => controls[InputControlType.Action1];
        public InputControl LeftTrigger => controls[InputControlType.LeftTrigger];
        public InputControl RightTrigger => controls[InputControlType.RightTrigger];
        public InputControl LeftBumper => controls[InputControlType.LeftBumper];
        public InputControl RightBumper => controls[InputControlType.RightBumper];
        public InputControl DPadUp => controls[InputControlType.DPadUp];
        public InputControl DPadDown => controls[InputControlType.DPadDown];
        public InputControl DPadLeft => controls[InputControlType.DPadLeft];
        public InputControl DPadRight => controls[InputControlType.DPadRight];

        /// <summary>
        /// This stub only stores the two strengths for reading back. On InControl's XInput and
        /// native devices the call drives the controller's motors.
        /// </summary>
        public void Vibrate(float leftMotor, float rightMotor) { VibrationLeft = leftMotor; VibrationRight = rightMotor; }
        public void StopVibration() => Vibrate(0f, 0f);

        static float Pad(InputControlType t) => FakeInput.GetPadControl(t.ToString());

        internal void Update(ulong tick)
        {
            bool live = readsPad && IsAttached && InputManager.Enabled;
            bool changed = false;
            float any = 0f, command = 0f;
            foreach (var pair in controls)
            {
                var t = pair.Key;
                if (t == InputControlType.Command || (t >= InputControlType.LeftStickUp && t <= InputControlType.LeftStickRight)
                    || (t >= InputControlType.RightStickUp && t <= InputControlType.RightStickRight) || t >= InputControlType.LeftStickX) continue;
                float v = live ? Pad(t) : 0f;
                pair.Value.Commit(v, tick);
                changed |= pair.Value.HasChangedRaw;
                if (Array.IndexOf(Buttons, t) >= 0) any = Mathf.Max(any, Mathf.Abs(v));
                if (Array.IndexOf(CommandButtons, t) >= 0) command = Mathf.Max(command, Mathf.Abs(v));
            }
            AnyButton.Commit(any, tick);
            Command.Commit(command, tick);
            float lx = live ? Pad(InputControlType.LeftStickX) : 0f, ly = live ? Pad(InputControlType.LeftStickY) : 0f;
            float rx = live ? Pad(InputControlType.RightStickX) : 0f, ry = live ? Pad(InputControlType.RightStickY) : 0f;
            LeftStick.Commit(lx, ly, tick);
            RightStick.Commit(rx, ry, tick);
            DPad.Commit(DPadRight.RawNow - DPadLeft.RawNow, DPadUp.RawNow - DPadDown.RawNow, tick);
            CommitStick(LeftStick, InputControlType.LeftStickX, InputControlType.LeftStickY, InputControlType.LeftStickLeft, InputControlType.LeftStickRight, InputControlType.LeftStickUp, InputControlType.LeftStickDown, tick);
            CommitStick(RightStick, InputControlType.RightStickX, InputControlType.RightStickY, InputControlType.RightStickLeft, InputControlType.RightStickRight, InputControlType.RightStickUp, InputControlType.RightStickDown, tick);
            controls[InputControlType.DPadX].Commit(DPad.X.RawNow, tick);
            controls[InputControlType.DPadY].Commit(DPad.Y.RawNow, tick);
            foreach (var c in new OneAxisInputControl[] { AnyButton, Command, LeftStick.X, LeftStick.Y, RightStick.X, RightStick.Y }) changed |= c.HasChangedRaw;
            if (changed) { LastChangeTick = tick; LastChangeTime = Time.realtimeSinceStartup; }
        }

        void CommitStick(TwoAxisInputControl stick, InputControlType x, InputControlType y, InputControlType left, InputControlType right, InputControlType up, InputControlType down, ulong tick)
        {
            controls[x].Commit(stick.X.RawNow, tick); controls[y].Commit(stick.Y.RawNow, tick);
            controls[left].Commit(stick.Left.RawNow, tick); controls[right].Commit(stick.Right.RawNow, tick);
            controls[up].Commit(stick.Up.RawNow, tick); controls[down].Commit(stick.Down.RawNow, tick);
        }

        public override string ToString() => Name;
    }
}
