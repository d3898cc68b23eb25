// Stand-in for Unity's Animator and its companion types: keeps parameters, layer weights and the current state per layer; plays no animation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }
    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }
    public enum AvatarTarget { Root = 0, Body = 1, LeftFoot = 2, RightFoot = 3, LeftHand = 4, RightHand = 5 }

    public enum HumanBodyBones
    {
        Hips = 0, LeftUpperLeg, RightUpperLeg, LeftLowerLeg, RightLowerLeg, LeftFoot, RightFoot, Spine, Chest, Neck, Head,
        LeftShoulder, RightShoulder, LeftUpperArm, RightUpperArm, LeftLowerArm, RightLowerArm, LeftHand, RightHand,
        LeftToes, RightToes, LeftEye, RightEye, Jaw,
        LeftThumbProximal, LeftThumbIntermediate, LeftThumbDistal, LeftIndexProximal, LeftIndexIntermediate, LeftIndexDistal,
        LeftMiddleProximal, LeftMiddleIntermediate, LeftMiddleDistal, LeftRingProximal, LeftRingIntermediate, LeftRingDistal,
        LeftLittleProximal, LeftLittleIntermediate, LeftLittleDistal,
        RightThumbProximal, RightThumbIntermediate, RightThumbDistal, RightIndexProximal, RightIndexIntermediate, RightIndexDistal,
        RightMiddleProximal, RightMiddleIntermediate, RightMiddleDistal, RightRingProximal, RightRingIntermediate, RightRingDistal,
        RightLittleProximal, RightLittleIntermediate, RightLittleDistal, UpperChest, LastBone
    }

    // Public fields so an Animator's JSON can declare its parameters: {"name": "open", "type": "Bool"}.
    [Serializable]
    public class AnimatorControllerParameter
    {
        public string name = "";
        public AnimatorControllerParameterType type = AnimatorControllerParameterType.Float;
        public float defaultFloat;
        public int defaultInt;
        public bool defaultBool;
    }

    public struct AnimatorStateInfo
    {
        internal int m_FullPath, m_Name;
        internal float m_NormalizedTime, m_Length;

        public int shortNameHash => m_Name;
        public float normalizedTime => m_NormalizedTime;
        public float length => m_Length;
        public bool IsName(string name) { int h = Animator.StringToHash(name); return h == m_FullPath || h == m_Name; }
    }

    public struct MatchTargetWeightMask
    {
        Vector3 m_PositionXYZWeight;
        float m_RotationWeight;
        public MatchTargetWeightMask(Vector3 positionXYZWeight, float rotationWeight)
        {
            m_PositionXYZWeight = positionXYZWeight;
            m_RotationWeight = rotationWeight;
        }
        public Vector3 positionXYZWeight { get => m_PositionXYZWeight; set => m_PositionXYZWeight = value; }
        public float rotationWeight { get => m_RotationWeight; set => m_RotationWeight = value; }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
        public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
    }

    public class Animator : Behaviour
    {
        // Serialized set-up (a prefab's JSON or a test may fill these).
        [SerializeField] List<AnimatorControllerParameter> m_Parameters = new List<AnimatorControllerParameter>();
        // Layer names by index; layer 0 is "Base Layer" when none are given.
        [SerializeField] List<string> m_Layers = new List<string>();
        // Stand-in: the controller's state machine behaviours. They sit on layer 0's state machine, so they
        // get OnStateEnter/Update/Move/Exit for every state of layer 0 (entered by Play/CrossFade or m_DefaultState).
        public List<StateMachineBehaviour> stateMachineBehaviours = new List<StateMachineBehaviour>();
        [SerializeField] string m_DefaultState = "";
        // Stand-in for layer 0's states that hold their own behaviours (called only while in that state) or are entered
        // by a trigger; a state entered by its trigger goes back to m_DefaultState at its end.
        [Serializable]
        class State
        {
            public string name = "";
            public string trigger = "";
            public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        }
        [SerializeField] List<State> m_States = new List<State>();
        // Stand-in for the states' clips' root motion: the float parameter (e.g. a locomotion blend's speed) at which
        // they carry the root forward, in units per second; none when empty.
        [SerializeField] string m_RootMotionSpeed = "";
        // Stand-in for a layer's "IK Pass" setting: OnAnimatorIK(0) is sent to the object's scripts after each update.
        [SerializeField] bool m_IKPass;

        public float speed = 1f;
        public bool applyRootMotion;
        public bool keepAnimatorControllerStateOnDisable;
        public AnimatorUpdateMode updateMode;

        class Param { public string name; public AnimatorControllerParameterType type; public float f; public int i; public bool b; }
        class Layer
        {
            public AnimatorStateInfo cur, next;
            public bool inTransition;
            public float transitionTime, transitionDuration;
            public float weight;
        }

        [NonSerialized] Dictionary<int, Param> _params;
        [NonSerialized] Dictionary<int, Layer> _layers;
        [NonSerialized] bool _matching, _started;
        [NonSerialized] Vector3 _matchStartPos, _matchTargetPos, _rootPos;
        [NonSerialized] Quaternion _matchStartRot, _matchTargetRot, _rootRot;
        [NonSerialized] MatchTargetWeightMask _matchMask;
        [NonSerialized] float _matchStart, _matchEnd;
        [NonSerialized] bool _hasRoot;
        [NonSerialized] Vector3 _velocity;
        [NonSerialized] Vector3 _lookAtPosition;
        [NonSerialized] float _lookAtWeight;

        Dictionary<int, Param> Params
        {
            get
            {
                if (_params != null) return _params;
                _params = new Dictionary<int, Param>();
                if (m_Parameters != null)
                    foreach (var p in m_Parameters)
                        if (p != null && p.name != null)
                            _params[StringToHash(p.name)] = new Param { name = p.name, type = p.type, f = p.defaultFloat, i = p.defaultInt, b = p.defaultBool };
                return _params;
            }
        }

        Layer GetLayer(int index)
        {
            _layers ??= new Dictionary<int, Layer>();
            if (!_layers.TryGetValue(index, out var l))
            {
                l = new Layer { weight = index == 0 ? 1f : 0f };
                // Every state lasts one second in this stub, whereas Unity takes a state's length
                // from its clip.
                l.cur.m_Length = 1f;
                _layers[index] = l;
            }
            return l;
        }

        public static int StringToHash(string name)
        {
            if (name == null) return 0;
            uint crc = 0xFFFFFFFFu;
            foreach (byte bt in System.Text.Encoding.UTF8.GetBytes(name))
            {
                crc ^= bt;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return unchecked((int)~crc);
        }

        // Parameters
        Param Get(int hash) => Params.TryGetValue(hash, out var p) ? p : null;
        /// <summary>
        /// Setting a parameter that was never declared adds it here, while Unity only logs that the
        /// parameter does not exist and changes nothing.
        /// </summary>
        Param GetOrAdd(int hash, string name, AnimatorControllerParameterType type)
        {
            var p = Get(hash);
            if (p == null) { p = new Param { name = name ?? hash.ToString(), type = type }; Params[hash] = p; }
            return p;
        }

        public void SetFloat(string name, float value) => GetOrAdd(StringToHash(name), name, AnimatorControllerParameterType.Float).f = value;
        public void SetFloat(int id, float value) => GetOrAdd(id, null, AnimatorControllerParameterType.Float).f = value;
        public float GetFloat(string name) => Get(StringToHash(name))?.f ?? 0f;
        public float GetFloat(int id) => Get(id)?.f ?? 0f;

        public void SetBool(string name, bool value) => GetOrAdd(StringToHash(name), name, AnimatorControllerParameterType.Bool).b = value;
        public void SetBool(int id, bool value) => GetOrAdd(id, null, AnimatorControllerParameterType.Bool).b = value;
        public bool GetBool(string name) => Get(StringToHash(name))?.b ?? false;

        public void SetInteger(string name, int value) => GetOrAdd(StringToHash(name), name, AnimatorControllerParameterType.Int).i = value;
        public int GetInteger(string name) => Get(StringToHash(name))?.i ?? 0;

        public void SetTrigger(string name) => GetOrAdd(StringToHash(name), name, AnimatorControllerParameterType.Trigger).b = true;
        public void SetTrigger(int id) => GetOrAdd(id, null, AnimatorControllerParameterType.Trigger).b = true;
        public void ResetTrigger(string name) => GetOrAdd(StringToHash(name), name, AnimatorControllerParameterType.Trigger).b = false;
        public void ResetTrigger(int id) => GetOrAdd(id, null, AnimatorControllerParameterType.Trigger).b = false;

        // Layers
        public string GetLayerName(int layerIndex)
        {
            if (m_Layers != null && layerIndex >= 0 && layerIndex < m_Layers.Count) return m_Layers[layerIndex];
            return layerIndex == 0 ? "Base Layer" : null;
        }
        public int GetLayerIndex(string layerName)
        {
            if (m_Layers != null && m_Layers.Count > 0) return m_Layers.IndexOf(layerName);
            return layerName == "Base Layer" ? 0 : -1;
        }
        public float GetLayerWeight(int layerIndex) => layerIndex < 0 ? 0f : GetLayer(layerIndex).weight;
        public void SetLayerWeight(int layerIndex, float weight) { if (layerIndex >= 0) GetLayer(layerIndex).weight = layerIndex == 0 ? 1f : weight; }

        // States
        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);
        public void Play(string stateName, int layer, float normalizedTime) => GoTo(stateName, StringToHash(stateName), layer, normalizedTime, 0f);

        public void CrossFade(string stateName, float normalizedTransitionDuration) => CrossFade(stateName, normalizedTransitionDuration, -1, float.NegativeInfinity);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) => CrossFade(stateName, normalizedTransitionDuration, layer, float.NegativeInfinity);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset) => GoTo(stateName, StringToHash(stateName), layer, normalizedTimeOffset, normalizedTransitionDuration);

        /// <summary>
        /// Any state name is entered here, even one the controller lacks, while Unity logs a
        /// warning and stays in its current state.
        /// </summary>
        void GoTo(string stateName, int hash, int layer, float normalizedTime, float transition)
        {
            // A layer of -1 always means layer 0 in this stub, while Unity picks the first layer
            // holding a state of that name.
            if (layer < 0) layer = 0;
            var l = GetLayer(layer);
            var info = new AnimatorStateInfo { m_Length = 1f, m_NormalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime };
            if (stateName != null)
            {
                int dot = stateName.LastIndexOf('.');
                info.m_Name = dot >= 0 ? StringToHash(stateName.Substring(dot + 1)) : hash;
                info.m_FullPath = dot >= 0 ? hash : StringToHash((GetLayerName(layer) ?? "Base Layer") + "." + stateName);
            }
            else { info.m_Name = hash; info.m_FullPath = hash; }
            var old = l.cur;
            if (transition > 0f)
            {
                l.next = info; l.inTransition = true; l.transitionTime = 0f; l.transitionDuration = transition;
            }
            else
            {
                l.inTransition = false; l.next = default;
                l.cur = info;
            }
            // As Unity, a target match ends with the layer-0 state it was started in.
            if (layer == 0) { _matching = false; Enter(old, info); }
        }

        void Enter(AnimatorStateInfo old, AnimatorStateInfo info)
        {
            List<StateMachineBehaviour> exit = Behaviours(old), enter = Behaviours(info);
            if (exit.Count + enter.Count == 0) return;
            if (_started) foreach (var b in exit) b.OnStateExit(this, old, 0);
            _started = true;
            foreach (var b in enter) b.OnStateEnter(this, info, 0);
        }

        State StateOf(AnimatorStateInfo info) => m_States?.Find(s => StringToHash(s.name) == info.m_Name);

        // The machine's behaviours, then the state's own.
        List<StateMachineBehaviour> Behaviours(AnimatorStateInfo info)
        {
            var r = new List<StateMachineBehaviour>(stateMachineBehaviours ?? new List<StateMachineBehaviour>());
            var state = StateOf(info);
            if (state != null) r.AddRange(state.behaviours);
            r.RemoveAll(b => b == null);
            return r;
        }

        // A set trigger that names a state is used up entering it; a trigger's state at its end goes back to the default state.
        void FireTriggers()
        {
            if (m_States == null || m_States.Count == 0) return;
            var cur = GetLayer(0).cur;
            var next = m_States.Find(s => s.trigger != "" && GetBool(s.trigger));
            if (next != null) { ResetTrigger(next.trigger); Play(next.name, 0, 0f); }
            else if (cur.m_NormalizedTime >= 1f && (StateOf(cur)?.trigger ?? "") != "") Play(m_DefaultState, 0, 0f);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => GetLayer(Math.Max(0, layerIndex)).cur;
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { var l = GetLayer(Math.Max(0, layerIndex)); return l.inTransition ? l.next : default; }
        public bool IsInTransition(int layerIndex) => GetLayer(Math.Max(0, layerIndex)).inTransition;

        /// <summary>
        /// Empty body here, while Unity leaves playback mode.
        /// </summary>
        public void StopPlayback() { }
        public bool isInitialized => isActiveAndEnabled;

        /// <summary>
        /// Only the machine-wide list is searched, so behaviours held by entries of m_States are
        /// left out, which Unity's GetBehaviours would return.
        /// </summary>
        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            var r = new List<T>();
            if (stateMachineBehaviours != null) foreach (var b in stateMachineBehaviours) if (b is T t) r.Add(t);
            return r.ToArray();
        }

        // Root motion: none is animated, so the root stays where the transform is, unless a MatchTarget moves it.
        public Vector3 rootPosition { get => _hasRoot ? _rootPos : transform.position; set { _rootPos = value; _hasRoot = true; } }
        public Quaternion rootRotation { get => _hasRoot ? _rootRot : transform.rotation; set { _rootRot = value; _hasRoot = true; } }
        public Vector3 velocity => _velocity;

        /// <summary>
        /// Bones are found by a depth-first search for a child named like the enum value, first
        /// exactly, then as a name ending, whereas Unity reads the Avatar's human mapping and gives
        /// null for a non-humanoid rig.
        /// </summary>
        public Transform GetBoneTransform(HumanBodyBones humanBoneId)
        {
            string bone = humanBoneId.ToString();
            return FindBone(transform, bone, true) ?? FindBone(transform, bone, false);
        }

        static Transform FindBone(Transform t, string bone, bool exact)
        {
            for (int i = 0; i < t.childCount; i++)
            {
                var c = t.GetChild(i);
                if (exact ? string.Equals(c.name, bone, StringComparison.OrdinalIgnoreCase)
                          : c.name.EndsWith(bone, StringComparison.OrdinalIgnoreCase)) return c;
                var r = FindBone(c, bone, exact);
                if (r != null) return r;
            }
            return null;
        }

        /// <summary>
        /// Both values are only stored, and nothing in this stub turns the head toward them, while
        /// Unity applies them in the IK pass.
        /// </summary>
        public void SetLookAtPosition(Vector3 lookAtPosition) => _lookAtPosition = lookAtPosition;
        public void SetLookAtWeight(float weight) => _lookAtWeight = weight;

        // Target matching: over the current state's normalized time from start to end, the root moves to the target.
        public bool isMatchingTarget => _matching;
        /// <summary>
        /// targetBodyPart is ignored, and only the root is moved toward the target, whereas Unity
        /// matches the chosen body part.
        /// </summary>
        public void MatchTarget(Vector3 matchPosition, Quaternion matchRotation, AvatarTarget targetBodyPart, MatchTargetWeightMask weightMask, float startNormalizedTime, float targetNormalizedTime = 1f)
        {
            _matching = true;
            _matchStartPos = rootPosition; _matchStartRot = rootRotation;
            _matchTargetPos = matchPosition; _matchTargetRot = matchRotation;
            _matchMask = weightMask; _matchStart = startNormalizedTime; _matchEnd = targetNormalizedTime;
        }

        void ApplyMatch(float t)
        {
            var w = _matchMask.positionXYZWeight;
            var full = _matchStartPos + new Vector3((_matchTargetPos.x - _matchStartPos.x) * w.x, (_matchTargetPos.y - _matchStartPos.y) * w.y, (_matchTargetPos.z - _matchStartPos.z) * w.z);
            _rootPos = Vector3.Lerp(_matchStartPos, full, t);
            _rootRot = Quaternion.Slerp(_matchStartRot, _matchTargetRot, t * _matchMask.rotationWeight);
            _hasRoot = true;
            if (applyRootMotion) { transform.position = _rootPos; transform.rotation = _rootRot; }
        }

        // As Unity, each Animator runs its own copies of the controller's behaviours.
        void Awake()
        {
            if (m_States != null) foreach (var s in m_States) Copy(s.behaviours);
            Copy(stateMachineBehaviours);
        }

        static void Copy(List<StateMachineBehaviour> list)
        {
            if (list == null) return;
            for (int i = 0; i < list.Count; i++)
                if (list[i] != null) list[i] = Instantiate(list[i]);
        }

        void OnEnable()
        {
            if (!_started && !string.IsNullOrEmpty(m_DefaultState)) Play(m_DefaultState, 0, 0f);
        }

        void OnDisable()
        {
            if (!keepAnimatorControllerStateOnDisable) { _layers = null; _matching = false; _started = false; _params = null; }
        }

        // Each frame: state time advances (states last one second), cross-fades finish, matching advances, behaviours update.
        void Update()
        {
            _hasRoot = false;
            FireTriggers();
            // AnimatePhysics is treated like Normal here and still runs in Update, while Unity
            // steps such an Animator with physics.
            float dt = (updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * speed;
            if (_layers != null)
                foreach (var l in _layers.Values)
                {
                    l.cur.m_NormalizedTime += dt / Mathf.Max(0.0001f, l.cur.m_Length);
                    if (l.inTransition)
                    {
                        l.next.m_NormalizedTime += dt / Mathf.Max(0.0001f, l.next.m_Length);
                        l.transitionTime += dt;
                        if (l.transitionTime >= l.transitionDuration) { l.cur = l.next; l.next = default; l.inTransition = false; }
                    }
                }
            if (_matching)
            {
                float nt = GetLayer(0).cur.normalizedTime;
                if (nt >= _matchStart)
                {
                    float t = _matchEnd > _matchStart ? Mathf.Clamp01((nt - _matchStart) / (_matchEnd - _matchStart)) : 1f;
                    ApplyMatch(t);
                    if (t >= 1f) _matching = false;
                }
            }
            // The forward motion only sets rootPosition and velocity, and the transform never
            // moves even when applyRootMotion is set, unlike Unity, which moves the object by its
            // root motion.
            if (!_matching && !string.IsNullOrEmpty(m_RootMotionSpeed))
            {
                _rootPos = transform.position + transform.forward * (GetFloat(m_RootMotionSpeed) * dt); _rootRot = transform.rotation; _hasRoot = true;
            }
            _velocity = _hasRoot && dt > 0f ? (_rootPos - transform.position) / dt : Vector3.zero;
            if (_started)
            {
                var info = GetLayer(0).cur;
                var list = Behaviours(info);
                foreach (var b in list) b.OnStateUpdate(this, info, 0);
                foreach (var b in list) b.OnStateMove(this, info, 0);
            }
            if (m_IKPass) gameObject.SendMessage("OnAnimatorIK", 0, SendMessageOptions.DontRequireReceiver);
        }
    }
}
