// Stand-in for Unity's Animator, AnimatorStateInfo, StateMachineBehaviour and RuntimeAnimatorController: parameters, triggers and the current state are held (nothing is animated).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
        public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
    }

    public struct AnimatorStateInfo
    {
        public int shortNameHash { get; internal set; }
        public int fullPathHash { get; internal set; }
        /// <summary>Time in the state over its length: the integer part counts the loops.</summary>
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public float speed { get; internal set; }
        public bool IsName(string name) { int hash = Animator.StringToHash(name); return hash != 0 && (hash == shortNameHash || hash == fullPathHash); }
    }

    /// <summary>
    /// Holds parameters by Animator.StringToHash id and the current state of each layer, whose time advances with the frame loop.
    /// Stand-in only: the controller's content is given with AddBehaviour, SetStateLength, AddTransition, SetDefaultBool and defaultState.
    /// Like Unity, the animator resets its parameters and state when disabled and enters its state machine when enabled.
    /// </summary>
    public sealed class Animator : Behaviour
    {
        [Serializable]
        private class Slot { public StateMachineBehaviour behaviour; public string state; }
        [Serializable]
        private class StateLength { public string state; public float length; }
        [Serializable]
        private class Transition { public string from, to, parameter; public float value; }
        [Serializable]
        private class BoolDefault { public string name; public bool value; }
        private sealed class Layer { public string state; public float time, length; }

        [SerializeField] private RuntimeAnimatorController controller;
        [SerializeField] private List<Slot> slots = new List<Slot>();
        [SerializeField] private List<StateLength> lengths = new List<StateLength>();
        [SerializeField] private List<Transition> transitions = new List<Transition>();
        [SerializeField] private List<BoolDefault> boolDefaults = new List<BoolDefault>();
        private readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        private readonly HashSet<int> triggers = new HashSet<int>();
        private readonly Dictionary<int, Layer> layers = new Dictionary<int, Layer>();

        /// <summary>Stand-in only: the state of layer 0 the state machine enters when it starts (none if empty).</summary>
        public string defaultState;
        public float speed { get; set; } = 1f;
        public bool applyRootMotion;
        public bool isInitialized { get; private set; }
        /// <summary>No root motion is animated here: always zero.</summary>
        public Vector3 deltaPosition { get { return Vector3.zero; } }
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set
            {
                if (controller == value) return;
                controller = value;
                if (isInitialized) Rebind();
            }
        }

        /// <summary>A fixed hash of the name (FNV-1a); 0 for null or empty.</summary>
        public static int StringToHash(string name)
        {
            if (string.IsNullOrEmpty(name)) return 0;
            uint hash = 2166136261;
            foreach (char c in name) hash = (hash ^ c) * 16777619;
            return (int)hash;
        }

        #region Stand-in controller content
        /// <summary>Stand-in only: a behaviour of the state machine (state null) or of one state.</summary>
        public void AddBehaviour(StateMachineBehaviour behaviour, string state = null) { slots.Add(new Slot { behaviour = behaviour, state = state }); }
        /// <summary>Stand-in only: the length in seconds of a state's motion (1 if not given).</summary>
        public void SetStateLength(string state, float length) { lengths.RemoveAll(l => l.state == state); lengths.Add(new StateLength { state = state, length = length }); }
        /// <summary>
        /// Stand-in only: a transition on layer 0 from a state (null: any state) to another, taken when the parameter holds:
        /// a trigger or bool equal to value (1 true, 0 false; a trigger is consumed), an int equal to value, a float above value;
        /// with no parameter, when the state has run its length.
        /// </summary>
        public void AddTransition(string from, string to, string parameter = null, float value = 1f) { transitions.Add(new Transition { from = from, to = to, parameter = parameter, value = value }); }
        /// <summary>Stand-in only: the value a bool parameter holds each time the state machine starts (false if not given).</summary>
        public void SetDefaultBool(string name, bool value) { boolDefaults.Add(new BoolDefault { name = name, value = value }); }
        #endregion

        #region Parameters
        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetBool(int id, bool value) { parameters[id] = value; triggers.Remove(id); }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { return parameters.TryGetValue(id, out object v) && v is bool b && b; }
        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
        public void SetInteger(int id, int value) { parameters[id] = value; }
        public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
        public int GetInteger(int id) { return parameters.TryGetValue(id, out object v) && v is int i ? i : 0; }
        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        public void SetFloat(int id, float value) { parameters[id] = value; }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public float GetFloat(int id) { return parameters.TryGetValue(id, out object v) && v is float f ? f : 0f; }
        /// <summary>A trigger stays set (GetBool reads it) until ResetTrigger or a transition consumes it.</summary>
        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void SetTrigger(int id) { parameters[id] = true; triggers.Add(id); }
        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
        public void ResetTrigger(int id) { parameters[id] = false; }
        #endregion

        #region States
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Enter(stateName, layer, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * LengthOf(stateName));
        }
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
        {
            Play(stateName, layer, normalizedTimeOffset);
        }
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f)
        {
            Enter(stateName, layer, fixedTimeOffset);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (!layers.TryGetValue(layerIndex, out Layer l) || l.state == null) return new AnimatorStateInfo { speed = speed };
            string layerName = layerIndex == 0 ? "Base Layer" : "Layer " + layerIndex;
            return new AnimatorStateInfo
            {
                shortNameHash = StringToHash(l.state), fullPathHash = StringToHash(layerName + "." + l.state),
                normalizedTime = l.length > 0f ? l.time / l.length : 0f, length = l.length, speed = speed,
            };
        }

        public T GetBehaviour<T>() where T : StateMachineBehaviour { return GetBehaviours<T>().FirstOrDefault(); }
        public T[] GetBehaviours<T>() where T : StateMachineBehaviour { return slots.Select(s => s.behaviour).OfType<T>().Distinct().ToArray(); }

        /// <summary>Resets parameters and states and enters the state machine again.</summary>
        public void Rebind()
        {
            Clear();
            if (isActiveAndEnabled) Begin();
        }

        /// <summary>Advances the states by deltaTime times speed, takes the first transition that holds, and sends OnAnimatorMove.</summary>
        public void Update(float deltaTime)
        {
            foreach (var pair in layers.ToArray())
            {
                pair.Value.time += deltaTime * speed;
                foreach (Slot slot in Slots(pair.Value.state)) slot.behaviour.OnStateUpdate(this, GetCurrentAnimatorStateInfo(pair.Key), pair.Key);
            }
            Transition taken = transitions.FirstOrDefault(Holds);
            if (taken != null)
            {
                int id = StringToHash(taken.parameter);
                if (triggers.Remove(id)) parameters[id] = false;
                Enter(taken.to, 0, 0f);
            }
            if (deltaTime <= 0f) return;
            foreach (Behaviour behaviour in gameObject.GetComponents<Behaviour>())
                if (behaviour.isActiveAndEnabled && Messages.Has(behaviour, "OnAnimatorMove")) Messages.Send(behaviour, "OnAnimatorMove");
        }
        #endregion

        private void OnEnable() { Begin(); }
        private void OnDisable() { Clear(); }
        private void Update() { Update(Time.deltaTime); }

        /// <summary>Enters the state machine: OnStateMachineEnter, then the default state.</summary>
        private void Begin()
        {
            isInitialized = true;
            foreach (BoolDefault d in boolDefaults) parameters[StringToHash(d.name)] = d.value;
            foreach (Slot slot in slots.Where(s => s.state == null).ToArray()) slot.behaviour.OnStateMachineEnter(this, StringToHash("Base Layer"));
            if (!string.IsNullOrEmpty(defaultState)) Enter(defaultState, 0, 0f);
        }

        private void Clear()
        {
            isInitialized = false;
            parameters.Clear();
            triggers.Clear();
            layers.Clear();
        }

        private void Enter(string state, int layer, float time)
        {
            if (layer < 0) layer = 0;
            if (!layers.TryGetValue(layer, out Layer l)) layers[layer] = l = new Layer();
            if (l.state == state)
            {
                l.time = time;
                return;
            }
            if (l.state != null)
                foreach (Slot slot in Slots(l.state)) slot.behaviour.OnStateExit(this, GetCurrentAnimatorStateInfo(layer), layer);
            l.state = state;
            l.time = time;
            l.length = LengthOf(state);
            foreach (Slot slot in Slots(state)) slot.behaviour.OnStateEnter(this, GetCurrentAnimatorStateInfo(layer), layer);
        }

        private Slot[] Slots(string state) { return slots.Where(s => s.behaviour != null && (s.state == null || s.state == state)).ToArray(); }

        private float LengthOf(string state) { return lengths.FirstOrDefault(l => l.state == state)?.length ?? 1f; }

        private bool Holds(Transition t)
        {
            layers.TryGetValue(0, out Layer l);
            if (t.from != null && t.from != l?.state) return false;
            if (t.to == l?.state && t.from == null) return false;
            if (t.parameter == null) return l != null && l.state != null && l.time >= l.length;
            if (!parameters.TryGetValue(StringToHash(t.parameter), out object v)) return false;
            return v is bool b ? (b ? 1f : 0f) == t.value : v is int i ? i == t.value : (float)v > t.value;
        }
    }
}
