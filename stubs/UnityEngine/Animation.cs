// Stand-in for Unity's UnityEngine API (animation): a plain engine stand-in, not Unity. No pose is
// computed: animators keep their parameters and current state, legacy animations their clip times,
// advanced once per frame on the game clock.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    [Serializable]
    public struct Keyframe
    {
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }

        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }
    }

    /// <summary>A curve through keyframes, evaluated by straight lines between them and held flat outside them.</summary>
    [Serializable]
    public class AnimationCurve
    {
        Keyframe[] keyData;

        public AnimationCurve() : this(new Keyframe[0]) { }

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys
        {
            get { return (Keyframe[])keyData.Clone(); }
            set
            {
                keyData = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                Array.Sort(keyData, (a, b) => a.time.CompareTo(b.time));
            }
        }

        public int length { get { return keyData.Length; } }

        public float Evaluate(float time)
        {
            if (keyData.Length == 0)
                return 0f;
            if (time <= keyData[0].time)
                return keyData[0].value;
            Keyframe last = keyData[keyData.Length - 1];
            if (time >= last.time)
                return last.value;
            for (int i = 1; i < keyData.Length; i++)
            {
                Keyframe b = keyData[i];
                if (time > b.time)
                    continue;
                Keyframe a = keyData[i - 1];
                float span = b.time - a.time;
                return span <= 0f ? b.value : Mathf.LerpUnclamped(a.value, b.value, (time - a.time) / span);
            }
            return last.value;
        }
    }

    public sealed class AnimationClip : Object
    {
        float curveEnd;

        public AnimationClip() { }

        /// <summary>The time of the last key of its curves.</summary>
        public float length { get { return curveEnd; } }
        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; }

        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            if (curve != null && curve.length > 0)
                curveEnd = Mathf.Max(curveEnd, curve.keys[curve.length - 1].time);
        }
    }

    /// <summary>One clip of a legacy Animation: its time, speed and wrap mode.</summary>
    [Serializable]
    public sealed class AnimationState
    {
        public string name { get; set; }
        public AnimationClip clip { get; internal set; }
        public bool enabled { get; set; }
        public float weight { get; set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public WrapMode wrapMode { get; set; }
        public float length { get { return clip == null ? 0f : clip.length; } }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }
    }

    /// <summary>Legacy animation player: clips by name, one playing at a time.</summary>
    public sealed class Animation : Behaviour, IEnumerable
    {
        static readonly List<Animation> all = new List<Animation>();
        bool registered;
        List<AnimationState> states = new List<AnimationState>();
        AnimationClip defaultClip;

        static Animation()
        {
            World.Reset += () => all.Clear();
            World.FrameStart += () =>
            {
                foreach (Animation a in all.ToArray())
                    a.Advance(Time.deltaTime);
            };
        }

        public WrapMode wrapMode { get; set; }

        /// <summary>The default clip, played by Play(); it is one of the clips by its name.</summary>
        public AnimationClip clip
        {
            get { return defaultClip; }
            set
            {
                defaultClip = value;
                if (value != null && Find(value.name) == null)
                    AddClip(value, value.name);
            }
        }

        public AnimationState this[string name] { get { return Find(name); } }

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState s in states)
                    if (s.enabled)
                        return true;
                return false;
            }
        }

        AnimationState Find(string name)
        {
            foreach (AnimationState s in states)
                if (s.name == name)
                    return s;
            return null;
        }

        public bool IsPlaying(string name)
        {
            AnimationState s = Find(name);
            return s != null && s.enabled;
        }

        public int GetClipCount() { return states.Count; }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null)
                throw new NullReferenceException("AddClip: the clip is null");
            states.RemoveAll(s => s.name == newName);
            states.Add(new AnimationState { name = newName, clip = clip, wrapMode = clip.wrapMode, weight = 1f });
        }

        public bool Play() { return defaultClip != null && Play(defaultClip.name); }

        /// <summary>Plays the named clip and stops the others; a clip already playing is not rewound.</summary>
        public bool Play(string animation)
        {
            AnimationState target = Find(animation);
            if (target == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            if (!isActiveAndEnabled)
                return false;
            foreach (AnimationState s in states)
                if (s != target && s.enabled)
                {
                    s.enabled = false;
                    s.time = 0f;
                }
            target.enabled = true;
            target.weight = 1f;
            return true;
        }

        public void CrossFade(string animation) { CrossFade(animation, 0.3f); }

        public void CrossFade(string animation, float fadeLength) { Play(animation); }

        public void Stop()
        {
            foreach (AnimationState s in states)
            {
                s.enabled = false;
                s.time = 0f;
            }
        }

        public void Stop(string name)
        {
            AnimationState s = Find(name);
            if (s != null)
            {
                s.enabled = false;
                s.time = 0f;
            }
        }

        public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }

        void Advance(float dt)
        {
            if (destroyed || gameObject == null || gameObject.isPrefab || gameObject.pending || !isActiveAndEnabled)
                return;
            foreach (AnimationState s in states)
            {
                if (!s.enabled)
                    continue;
                s.time += dt * s.speed;
                WrapMode mode = s.wrapMode == WrapMode.Default ? wrapMode : s.wrapMode;
                if ((mode == WrapMode.Default || mode == WrapMode.Once) && (s.speed >= 0f ? s.time >= s.length : s.time <= 0f))
                {
                    s.enabled = false;
                    s.time = 0f;
                }
            }
        }

        void Register()
        {
            if (registered)
                return;
            registered = true;
            all.Add(this);
        }

        internal override void OnAddedInternal() { Register(); }

        internal override void OnCopied(Component source)
        {
            registered = false;
            foreach (AnimationState s in states)
            {
                s.enabled = false;
                s.time = 0f;
            }
            Register();
        }

        internal override void OnDestroyedInternal() { all.RemoveAll(a => ReferenceEquals(a, this)); }
    }

    /// <summary>What an Animator reports about its current state (each state lasts one second).</summary>
    public struct AnimatorStateInfo
    {
        readonly string stateName;

        internal AnimatorStateInfo(string stateName, float normalizedTime)
        {
            this.stateName = stateName;
            this.normalizedTime = normalizedTime;
        }

        public float normalizedTime { get; }
        public float length { get { return 1f; } }

        public bool IsName(string name)
        {
            return stateName != null && (name == stateName || name == "Base Layer." + stateName);
        }
    }

    /// <summary>
    /// Animator without a controller: parameters kept by name, the state last given to Play or
    /// CrossFade is the current one, its normalized time advancing at speed per second.
    /// </summary>
    public sealed class Animator : Behaviour
    {
        static readonly List<Animator> all = new List<Animator>();
        bool registered;

        [Serializable]
        sealed class Parameter
        {
            public string name;
            public float value;
        }

        List<Parameter> parameters = new List<Parameter>();
        string stateName = "";
        float stateTime;
        float transitionLeft;

        static Animator()
        {
            World.Reset += () => all.Clear();
            World.FrameStart += () =>
            {
                foreach (Animator a in all.ToArray())
                    a.Advance(Time.deltaTime);
            };
        }

        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }

        Parameter Find(string name)
        {
            foreach (Parameter p in parameters)
                if (p.name == name)
                    return p;
            return null;
        }

        void Set(string name, float value)
        {
            Parameter p = Find(name);
            if (p == null)
                parameters.Add(new Parameter { name = name, value = value });
            else
                p.value = value;
        }

        float Get(string name)
        {
            Parameter p = Find(name);
            return p == null ? 0f : p.value;
        }

        public void SetBool(string name, bool value) { Set(name, value ? 1f : 0f); }
        public bool GetBool(string name) { return Get(name) != 0f; }
        public void SetFloat(string name, float value) { Set(name, value); }
        public float GetFloat(string name) { return Get(name); }
        public void SetInteger(string name, int value) { Set(name, value); }
        public int GetInteger(string name) { return (int)Get(name); }
        public void SetTrigger(string name) { Set(name, 1f); }
        public void ResetTrigger(string name) { Set(name, 0f); }

        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }

        public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            Enter(stateName, normalizedTime);
            transitionLeft = 0f;
        }

        public void CrossFade(string stateName, float transitionDuration) { CrossFade(stateName, transitionDuration, -1, float.NegativeInfinity); }

        public void CrossFade(string stateName, float transitionDuration, int layer) { CrossFade(stateName, transitionDuration, layer, float.NegativeInfinity); }

        /// <summary>The duration is a fraction of the state's one-second length.</summary>
        public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTime)
        {
            Enter(stateName, normalizedTime);
            transitionLeft = Mathf.Max(0f, transitionDuration);
        }

        void Enter(string name, float normalizedTime)
        {
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (name != stateName)
                    stateTime = 0f;
            }
            else
            {
                stateTime = normalizedTime;
            }
            stateName = name;
        }

        public bool IsInTransition(int layerIndex) { return transitionLeft > 0f; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(stateName, stateTime); }

        void Advance(float dt)
        {
            if (destroyed || gameObject == null || gameObject.isPrefab || gameObject.pending || !isActiveAndEnabled)
                return;
            stateTime += dt * speed;
            if (transitionLeft > 0f)
                transitionLeft = Mathf.Max(0f, transitionLeft - dt * Mathf.Abs(speed));
        }

        void Register()
        {
            if (registered)
                return;
            registered = true;
            all.Add(this);
        }

        internal override void OnAddedInternal() { Register(); }

        internal override void OnCopied(Component source)
        {
            registered = false;
            Register();
        }

        internal override void OnDestroyedInternal() { all.RemoveAll(a => ReferenceEquals(a, this)); }
    }
}
