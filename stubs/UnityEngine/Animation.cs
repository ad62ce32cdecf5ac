// Stand-in for Unity's UnityEngine API (animation): a plain engine stand-in, not Unity. No pose is
// computed: animators keep their parameters and current state; legacy animations keep their clip
// times, advanced once per frame on the game clock.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    [Serializable]
    public struct Keyframe
    {
        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }

        public float time { get; set; }
        public float value { get; set; }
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

        /// <summary>
        /// Keys are joined by straight lines in this stub, and Keyframe has no tangents; Unity
        /// evaluates a cubic curve shaped by each key's in and out tangents, so values between keys
        /// differ.
        /// </summary>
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
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; }

        /// <summary>
        /// This stub keeps only the time of the curve's last key, for length, and drops the curve;
        /// Unity stores the curve and animates the named property with it.
        /// </summary>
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
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public WrapMode wrapMode { get; set; }
        public float length { get { return clip == null ? 0f : clip.length; } }
    }

    /// <summary>Legacy animation player: clips by name, one playing at a time.</summary>
    public sealed class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> states = new List<AnimationState>();
        AnimationClip defaultClip;

        static Animation()
        {
            World.FrameStart += () =>
            {
                foreach (Animation a in Live<Animation>.All.ToArray())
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

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null)
                throw new NullReferenceException("AddClip: the clip is null");
            states.RemoveAll(s => s.name == newName);
            states.Add(new AnimationState { name = newName, clip = clip, wrapMode = clip.wrapMode });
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
            return true;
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

        internal override void OnAddedInternal() { Live<Animation>.All.Add(this); }

        internal override void OnCopied(Component source)
        {
            foreach (AnimationState s in states)
            {
                s.enabled = false;
                s.time = 0f;
            }
            Live<Animation>.All.Add(this);
        }

        internal override void OnDestroyedInternal() { Live<Animation>.All.Remove(this); }
    }

    /// <summary>What an Animator reports about its current state (each state lasts one second).</summary>
    public struct AnimatorStateInfo
    {
        readonly string stateName;

        internal AnimatorStateInfo(string stateName) { this.stateName = stateName; }

        public bool IsName(string name)
        {
            return stateName != null && (name == stateName || name == "Base Layer." + stateName);
        }
    }

    /// <summary>
    /// Animator without a controller: parameters kept by name, the state last given to Play is the
    /// current one.
    /// </summary>
    public sealed class Animator : Behaviour
    {
        [Serializable]
        sealed class Parameter
        {
            public string name;
            public float value;
        }

        List<Parameter> parameters = new List<Parameter>();
        string stateName = "";

        public float speed { get; set; } = 1f;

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
        /// <summary>
        /// The trigger stays at 1 here until it is set again; in Unity a trigger resets once a
        /// transition consumes it.
        /// </summary>
        public void SetTrigger(string name) { Set(name, 1f); }

        public void Play(string stateName) { this.stateName = stateName; }

        /// <summary>
        /// Always false in this stub, which runs no controller; Unity returns true while that layer
        /// is in a transition.
        /// </summary>
        public bool IsInTransition(int layerIndex) { return false; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(stateName); }
    }
}
