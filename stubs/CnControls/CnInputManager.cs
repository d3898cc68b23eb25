// Stand-in for CN Controls' CnInputManager, VirtualButton and VirtualAxis: on-screen buttons and axes registered by name.
using System.Collections.Generic;
using UnityEngine;

namespace CnControls
{
    public class VirtualButton
    {
        int lastReleasedFrame = -10;

        public string Name { get; set; }
        public bool IsPressed { get; private set; }

        public VirtualButton(string name) { Name = name; }

        public void Press() { IsPressed = true; }
        public void Release() { IsPressed = false; lastReleasedFrame = Time.frameCount; }
        // Lets go without a release: GetButtonUp never reports it.
        public void CancelPress() { IsPressed = false; }

        // An edge made in frame F reads true in F and F+1, so a reader updated before or after the UI event in F sees it once.
        static bool Recent(int frame) { int d = Time.frameCount - frame; return d == 0 || d == 1; }
        public bool GetButton => IsPressed;
        public bool GetButtonUp => Recent(lastReleasedFrame);
    }

    public class VirtualAxis
    {
        public string Name { get; set; }
        public float Value { get; set; }
        public VirtualAxis(string name) { Name = name; }
    }

    public static class CnInputManager
    {
        static readonly Dictionary<string, List<VirtualButton>> buttons = new Dictionary<string, List<VirtualButton>>();
        static readonly Dictionary<string, List<VirtualAxis>> axes = new Dictionary<string, List<VirtualAxis>>();

        static void Add<T>(Dictionary<string, List<T>> d, string name, T item)
        {
            if (!d.TryGetValue(name, out var l)) d[name] = l = new List<T>();
            if (!l.Contains(item)) l.Add(item);
        }

        static void Remove<T>(Dictionary<string, List<T>> d, string name, T item)
        {
            if (name != null && d.TryGetValue(name, out var l)) { l.Remove(item); if (l.Count == 0) d.Remove(name); }
        }

        public static void RegisterVirtualButton(VirtualButton button) { if (button != null) Add(buttons, button.Name, button); }
        public static void UnregisterVirtualButton(VirtualButton button) { if (button != null) Remove(buttons, button.Name, button); }
        public static void RegisterVirtualAxis(VirtualAxis axis) { if (axis != null) Add(axes, axis.Name, axis); }
        public static void UnregisterVirtualAxis(VirtualAxis axis) { if (axis != null) Remove(axes, axis.Name, axis); }

        // The registered axis of that name pushed furthest; 0 when none is registered.
        public static float GetAxis(string axisName)
        {
            float v = 0f;
            if (axisName != null && axes.TryGetValue(axisName, out var l))
                foreach (var a in l) if (Mathf.Abs(a.Value) > Mathf.Abs(v)) v = a.Value;
            return v;
        }

        static bool Any(string name, System.Func<VirtualButton, bool> test)
        {
            if (name == null || !buttons.TryGetValue(name, out var l)) return false;
            foreach (var b in l) if (test(b)) return true;
            return false;
        }

        public static bool GetButtonUp(string buttonName) => Any(buttonName, b => b.GetButtonUp);

        // True while any on-screen button is held or has just been released, so that touch belongs to the button.
        public static bool GetAnyButton()
        {
            foreach (var l in buttons.Values)
                foreach (var b in l) if (b.GetButton || b.GetButtonUp) return true;
            return false;
        }
    }
}
