// Stand-in for InControl's InputManager and InControlManager: one update a frame of the pad device and of every live PlayerActionSet.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace InControl
{
    public static class InputManager
    {
        static readonly InputDevice pad = new InputDevice("Xbox One Controller", "XBox One Controller (stand-in pad)");
        static readonly List<InputDevice> devices = new List<InputDevice>();
        static readonly List<WeakReference<PlayerActionSet>> actionSets = new List<WeakReference<PlayerActionSet>>();
        static InputDevice activeDevice = InputDevice.Null;
        static int lastFrame = int.MinValue;
        static bool updating;
        static Vector3 lastMousePosition;
        static bool haveMousePosition;

        public static event Action<InputDevice> OnActiveDeviceChanged;
        public static event Action<InputDevice> OnDeviceAttached;
        public static event Action<InputDevice> OnDeviceDetached;

        public static bool Enabled { get; set; } = true;
        public static ulong CurrentTick { get; private set; }
        public static Vector2 MouseDelta { get; private set; }
        public static InputDevice ActiveDevice { get { EnsureUpdated(); return activeDevice; } }

        internal static void Register(PlayerActionSet set) { lock (actionSets) actionSets.Add(new WeakReference<PlayerActionSet>(set)); }

        // Reads are lazy: the first read in a frame (or InControlManager's Update) runs the frame's update once.
        internal static void EnsureUpdated()
        {
            // This stub runs the update on whichever comes first, a read or InControlManager.
            // InControl updates only from its manager.
            if (updating || lastFrame == Time.frameCount) return;
            Update();
        }

        public static void Update()
        {
            // The frame counter going back means the engine loop was reset: start over as on a fresh launch.
            if (Time.frameCount < lastFrame) { lastFrame = int.MinValue; haveMousePosition = false; }
            if (updating || lastFrame == Time.frameCount) return;
            updating = true;
            try
            {
                lastFrame = Time.frameCount;
                CurrentTick++;
                var mp = Input.mousePosition;
                MouseDelta = haveMousePosition ? new Vector2(mp.x - lastMousePosition.x, mp.y - lastMousePosition.y) : Vector2.zero;
                lastMousePosition = mp; haveMousePosition = true;
                UpdateDevices();
                pad.Update(CurrentTick);
                InputDevice.Null.Update(CurrentTick);
                List<PlayerActionSet> sets = new List<PlayerActionSet>();
                lock (actionSets)
                {
                    actionSets.RemoveAll(w => !w.TryGetTarget(out _));
                    foreach (var w in actionSets) if (w.TryGetTarget(out var s)) sets.Add(s);
                }
                foreach (var s in sets) s.Update(CurrentTick);
            }
            finally { updating = false; }
        }

        static void UpdateDevices()
        {
            bool connected = FakeInput.padConnected;
            if (connected && !pad.IsAttached)
            {
                pad.IsAttached = true; devices.Add(pad);
                OnDeviceAttached?.Invoke(pad);
                SetActive(pad);
            }
            else if (!connected && pad.IsAttached)
            {
                pad.IsAttached = false; devices.Remove(pad);
                OnDeviceDetached?.Invoke(pad);
                SetActive(InputDevice.Null);
            }
        }

        static void SetActive(InputDevice d)
        {
            if (activeDevice == d) return;
            activeDevice = d;
            OnActiveDeviceChanged?.Invoke(d);
        }
    }

    /// <summary>
    /// Unlike InControl's InControlManager, which also sets up the input system and its device
    /// managers when enabled, this one only keeps its object across scenes and forwards Update.
    /// </summary>
    public class InControlManager : MonoBehaviour
    {
        public bool dontDestroyOnLoad = true;

        void Awake() { if (dontDestroyOnLoad) DontDestroyOnLoad(gameObject); }
        void Update() { InputManager.Update(); }
    }
}
