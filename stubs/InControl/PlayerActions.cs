// Stand-in for InControl's player actions (PlayerActionSet, PlayerAction, PlayerOneAxisAction, PlayerTwoAxisAction): bindings read once a frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace InControl
{
    public abstract class PlayerActionSet
    {
        readonly List<PlayerAction> actions = new List<PlayerAction>();
        readonly List<PlayerOneAxisAction> oneAxisActions = new List<PlayerOneAxisAction>();
        readonly List<PlayerTwoAxisAction> twoAxisActions = new List<PlayerTwoAxisAction>();
        bool enabled = true;

        public InputDevice Device { get; set; }
        public List<InputDevice> IncludeDevices { get; } = new List<InputDevice>();
        public BindingSourceType LastInputType { get; private set; } = BindingSourceType.None;
        public ulong LastInputTypeChangedTick { get; private set; }
        public ulong UpdateTick { get; private set; }
        public event Action<BindingSourceType> OnLastInputTypeChanged;

        /// <summary>
        /// This stub holds the set only by a weak reference, so it stops updating once nothing else
        /// references it. InControl keeps a set attached until its Destroy is called.
        /// </summary>
        protected PlayerActionSet() { InputManager.Register(this); }

        public bool Enabled
        {
            get => enabled;
            set { if (enabled != value) { enabled = value; ClearInputState(); } }
        }

        // The device the actions read: Device when set, else the first attached IncludeDevices entry, else the active device.
        public InputDevice ActiveDevice
        {
            get
            {
                if (Device != null) return Device;
                var active = InputManager.ActiveDevice;
                if (IncludeDevices.Count == 0 || IncludeDevices.Contains(active)) return active;
                foreach (var d in IncludeDevices) if (d.IsAttached) return d;
                return InputDevice.Null;
            }
        }

        public PlayerAction CreatePlayerAction(string name)
        {
            var a = new PlayerAction(name, this);
            actions.Add(a);
            return a;
        }

        protected PlayerOneAxisAction CreateOneAxisPlayerAction(PlayerAction negativeAction, PlayerAction positiveAction)
        {
            var a = new PlayerOneAxisAction(negativeAction, positiveAction);
            oneAxisActions.Add(a);
            return a;
        }

        protected PlayerTwoAxisAction CreateTwoAxisPlayerAction(PlayerAction negativeXAction, PlayerAction positiveXAction, PlayerAction negativeYAction, PlayerAction positiveYAction)
        {
            var a = new PlayerTwoAxisAction(negativeXAction, positiveXAction, negativeYAction, positiveYAction);
            twoAxisActions.Add(a);
            return a;
        }

        internal void Update(ulong tick)
        {
            UpdateTick = tick;
            if (!enabled) return;
            var device = ActiveDevice;
            foreach (var a in actions)
            {
                a.Update(tick, device);
                if (a.State && a.LastInputTypeRaw != LastInputType)
                {
                    LastInputType = a.LastInputTypeRaw;
                    LastInputTypeChangedTick = tick;
                    OnLastInputTypeChanged?.Invoke(LastInputType);
                }
            }
            foreach (var a in oneAxisActions) a.Update(tick);
            foreach (var a in twoAxisActions) a.Update(tick);
        }

        public void ClearInputState()
        {
            foreach (var a in actions) a.ClearState();
            foreach (var a in oneAxisActions) a.ClearState();
            foreach (var a in twoAxisActions) a.ClearState();
        }

        public void Reset() { foreach (var a in actions) a.ResetBindings(); }
    }

    public class PlayerAction : OneAxisInputControl
    {
        readonly List<BindingSource> defaultBindings = new List<BindingSource>();
        readonly List<BindingSource> bindings = new List<BindingSource>();

        public string Name { get; }
        public PlayerActionSet Owner { get; }
        internal BindingSourceType LastInputTypeRaw { get; private set; } = BindingSourceType.None;
        public ulong LastInputTypeChangedTick { get; private set; }
        public InputDevice Device => Owner?.ActiveDevice ?? InputManager.ActiveDevice;

        public PlayerAction(string name, PlayerActionSet owner) { Name = name; Owner = owner; }

        public void AddDefaultBinding(params Key[] keys) => AddDefaultBinding(new KeyBindingSource(keys));
        public void AddDefaultBinding(Mouse control) => AddDefaultBinding(new MouseBindingSource(control));
        public void AddDefaultBinding(InputControlType control) => AddDefaultBinding(new DeviceBindingSource(control));
        public void AddDefaultBinding(BindingSource binding)
        {
            if (binding == null || defaultBindings.Contains(binding)) return;
            defaultBindings.Add(binding);
            AddBinding(binding);
        }

        public bool AddBinding(BindingSource binding)
        {
            if (binding == null || bindings.Contains(binding)) return false;
            binding.BoundTo = this;
            bindings.Add(binding);
            return true;
        }

        public void ClearBindings() { foreach (var b in bindings) b.BoundTo = null; bindings.Clear(); }

        public void ResetBindings() { ClearBindings(); foreach (var b in defaultBindings) AddBinding(b); }

        // The bound source with the largest magnitude this frame gives the value.
        internal void Update(ulong tick, InputDevice device)
        {
            float value = 0f;
            BindingSourceType type = BindingSourceType.None;
            foreach (var b in bindings)
            {
                float v = b.GetValue(device);
                if (Mathf.Abs(v) > Mathf.Abs(value)) { value = v; type = b.BindingSourceType; }
            }
            Commit(value, tick);
            if (type != BindingSourceType.None && type != LastInputTypeRaw) { LastInputTypeRaw = type; LastInputTypeChangedTick = tick; }
        }
    }

    public class PlayerOneAxisAction : OneAxisInputControl
    {
        public PlayerAction NegativeAction { get; }
        public PlayerAction PositiveAction { get; }

        internal PlayerOneAxisAction(PlayerAction negativeAction, PlayerAction positiveAction)
        {
            NegativeAction = negativeAction; PositiveAction = positiveAction;
        }

        internal void Update(ulong tick) => Commit(PositiveAction.RawNow - NegativeAction.RawNow, tick);
    }

    public class PlayerTwoAxisAction : TwoAxisInputControl
    {
        public PlayerAction NegativeXAction { get; }
        public PlayerAction PositiveXAction { get; }
        public PlayerAction NegativeYAction { get; }
        public PlayerAction PositiveYAction { get; }
        public bool InvertYAxis { get; set; }

        internal PlayerTwoAxisAction(PlayerAction negativeX, PlayerAction positiveX, PlayerAction negativeY, PlayerAction positiveY)
        {
            NegativeXAction = negativeX; PositiveXAction = positiveX; NegativeYAction = negativeY; PositiveYAction = positiveY;
        }

        internal void Update(ulong tick)
        {
            float y = PositiveYAction.RawNow - NegativeYAction.RawNow;
            Commit(PositiveXAction.RawNow - NegativeXAction.RawNow, InvertYAxis ? -y : y, tick);
        }
    }
}
