// Stand-in for InControl's binding sources (BindingSource, KeyBindingSource, MouseBindingSource, DeviceBindingSource) over UnityEngine.Input and the stand-in pad.
using System;
using System.IO;
using UnityEngine;

namespace InControl
{
    public abstract class BindingSource : IEquatable<BindingSource>
    {
        public abstract float GetValue(InputDevice inputDevice);
        public abstract bool GetState(InputDevice inputDevice);
        public abstract string Name { get; }
        public abstract string DeviceName { get; }
        public abstract InputDeviceClass DeviceClass { get; }
        public abstract InputDeviceStyle DeviceStyle { get; }
        public abstract bool Equals(BindingSource other);
        public abstract BindingSourceType BindingSourceType { get; }
        public abstract void Save(BinaryWriter writer);
        public abstract void Load(BinaryReader reader, ushort dataFormatVersion);
        public PlayerAction BoundTo { get; internal set; }
        public override bool Equals(object other) => other is BindingSource b && Equals(b);
        public override int GetHashCode() => GetType().GetHashCode() ^ (Name ?? "").GetHashCode();
        public override string ToString() => Name;
    }

    public class KeyBindingSource : BindingSource
    {
        /// <summary>
        /// Here the combination is a plain Key array, while InControl's KeyBindingSource holds it
        /// as a KeyCombo.
        /// </summary>
        public Key[] Control { get; private set; }
        public KeyBindingSource(params Key[] keys) { Control = keys ?? new Key[0]; }

        // All keys of the combination held: value 1.
        public override bool GetState(InputDevice inputDevice)
        {
            if (Control.Length == 0) return false;
            foreach (var k in Control) if (!KeyDown(k)) return false;
            return true;
        }
        public override float GetValue(InputDevice inputDevice) => GetState(inputDevice) ? 1f : 0f;
        public override string Name => string.Join(" + ", Control);
        public override string DeviceName => "Keyboard";
        public override InputDeviceClass DeviceClass => InputDeviceClass.Keyboard;
        public override InputDeviceStyle DeviceStyle => InputDeviceStyle.Unknown;
        public override BindingSourceType BindingSourceType => BindingSourceType.KeyBindingSource;
        public override bool Equals(BindingSource other)
        {
            if (!(other is KeyBindingSource k) || k.Control.Length != Control.Length) return false;
            for (int i = 0; i < Control.Length; i++) if (k.Control[i] != Control[i]) return false;
            return true;
        }
        public override void Save(BinaryWriter writer) { writer.Write(Control.Length); foreach (var k in Control) writer.Write((int)k); }
        public override void Load(BinaryReader reader, ushort dataFormatVersion)
        {
            var keys = new Key[reader.ReadInt32()];
            for (int i = 0; i < keys.Length; i++) keys[i] = (Key)reader.ReadInt32();
            Control = keys;
        }

        internal static bool KeyDown(Key key)
        {
            switch (key)
            {
                case Key.Shift: return KeyDown(Key.LeftShift) || KeyDown(Key.RightShift);
                case Key.Alt: return KeyDown(Key.LeftAlt) || KeyDown(Key.RightAlt);
                case Key.Control: return KeyDown(Key.LeftControl) || KeyDown(Key.RightControl);
                case Key.Command: return KeyDown(Key.LeftCommand) || KeyDown(Key.RightCommand);
            }
            return TryKeyCode(key, out var code) && Input.GetKey(code);
        }

        // Key names map to Unity's KeyCode names: Key0..Key9 -> Alpha0..Alpha9, Pad* -> Keypad*.
        internal static bool TryKeyCode(Key key, out KeyCode code)
        {
            string n = key.ToString();
            if (n.Length == 4 && n.StartsWith("Key") && char.IsDigit(n[3])) n = "Alpha" + n[3];
            else if (n.StartsWith("Pad")) n = "Keypad" + n.Substring(3);
            else if (key == Key.Numlock) n = "Numlock";
            return Enum.TryParse(n, true, out code);
        }
    }

    public class MouseBindingSource : BindingSource
    {
        // Mouse movement reads as Unity's "Mouse X"/"Mouse Y" axes do: pixels moved this frame times 0.1.
        public static float ScaleX = 0.1f, ScaleY = 0.1f, ScaleZ = 1f;
        public Mouse Control { get; private set; }
        public MouseBindingSource(Mouse mouseControl) { Control = mouseControl; }

        public override float GetValue(InputDevice inputDevice)
        {
            InputManager.EnsureUpdated();
            var d = InputManager.MouseDelta;
            switch (Control)
            {
                case Mouse.LeftButton: return Input.GetMouseButton(0) ? 1f : 0f;
                case Mouse.RightButton: return Input.GetMouseButton(1) ? 1f : 0f;
                case Mouse.MiddleButton: return Input.GetMouseButton(2) ? 1f : 0f;
                case Mouse.Button4: case Mouse.Button5: case Mouse.Button6: case Mouse.Button7:
                    return Input.GetMouseButton(3 + (Control - Mouse.Button4)) ? 1f : 0f;
                case Mouse.NegativeX: return Mathf.Max(0f, -d.x * ScaleX);
                case Mouse.PositiveX: return Mathf.Max(0f, d.x * ScaleX);
                case Mouse.NegativeY: return Mathf.Max(0f, -d.y * ScaleY);
                case Mouse.PositiveY: return Mathf.Max(0f, d.y * ScaleY);
                case Mouse.PositiveScrollWheel: return Mathf.Max(0f, Input.mouseScrollDelta.y * ScaleZ);
                case Mouse.NegativeScrollWheel: return Mathf.Max(0f, -Input.mouseScrollDelta.y * ScaleZ);
            }
            return 0f;
        }
        public override bool GetState(InputDevice inputDevice) => GetValue(inputDevice) > 0f;
        public override string Name => Control.ToString();
        public override string DeviceName => "Mouse";
        public override InputDeviceClass DeviceClass => InputDeviceClass.Mouse;
        public override InputDeviceStyle DeviceStyle => InputDeviceStyle.Unknown;
        public override BindingSourceType BindingSourceType => BindingSourceType.MouseBindingSource;
        public override bool Equals(BindingSource other) => other is MouseBindingSource m && m.Control == Control;
        public override void Save(BinaryWriter writer) { writer.Write((int)Control); }
        public override void Load(BinaryReader reader, ushort dataFormatVersion) { Control = (Mouse)reader.ReadInt32(); }
    }

    public class DeviceBindingSource : BindingSource
    {
        public InputControlType Control { get; private set; }
        public DeviceBindingSource(InputControlType control) { Control = control; }

        public override float GetValue(InputDevice inputDevice) => inputDevice == null ? 0f : inputDevice.GetControl(Control).Value;
        public override bool GetState(InputDevice inputDevice) => inputDevice != null && inputDevice.GetControl(Control).State;
        public override string Name => Control.ToString();
        public override string DeviceName => BoundTo?.Device?.Name ?? "Controller";
        public override InputDeviceClass DeviceClass => InputDeviceClass.Controller;
        public override InputDeviceStyle DeviceStyle => InputDeviceStyle.Unknown;
        public override BindingSourceType BindingSourceType => BindingSourceType.DeviceBindingSource;
        public override bool Equals(BindingSource other) => other is DeviceBindingSource d && d.Control == Control;
        public override void Save(BinaryWriter writer) { writer.Write((int)Control); }
        public override void Load(BinaryReader reader, ushort dataFormatVersion) { Control = (InputControlType)reader.ReadInt32(); }
    }
}
