// Stand-in for Unity's UnityEngine API (particles): a plain engine stand-in, not Unity. Particles are
// only counted: each has the time it dies; systems emit at their rate once per frame on the game clock.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Counts the particles of one emitter: adds them, ages them and drops the dead.</summary>
    [Serializable]
    internal sealed class ParticleCount
    {
        public List<float> deaths = new List<float>();
        public float clock;
        public float carry;

        public void Add(int n, float lifetime, int max)
        {
            for (int i = 0; i < n && deaths.Count < max; i++)
                deaths.Add(clock + lifetime);
        }

        public void Age(float dt)
        {
            clock += dt;
            deaths.RemoveAll(d => d <= clock);
        }
    }

    public sealed class ParticleSystem : Component
    {
        ParticleCount count = new ParticleCount();
        bool playing;
        bool paused;
        bool awoken;
        float playTime;
        bool emissionEnabled = true;

        static ParticleSystem()
        {
            World.FrameStart += () =>
            {
                foreach (ParticleSystem ps in Live<ParticleSystem>.All.ToArray())
                    ps.Step(Time.deltaTime);
            };
        }

        /// <summary>The emission module: a view that reads and writes its system, as Unity's is.</summary>
        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public bool enabled
            {
                get { return system.emissionEnabled; }
                set { system.emissionEnabled = value; }
            }
        }

        public EmissionModule emission { get { return new EmissionModule(this); } }

        public bool loop { get; set; } = true;
        public bool playOnAwake { get; set; } = true;
        public float duration { get; set; } = 5f;
        public float emissionRate { get; set; } = 10f;
        public float startLifetime { get; set; } = 5f;
        public int maxParticles { get; set; } = 1000;

        bool Live { get { return !destroyed && gameObject != null && !gameObject.isPrefab && !gameObject.pending && gameObject.activeInHierarchy; } }

        public bool isPlaying { get { CheckAwake(); return playing && !paused; } }

        IEnumerable<ParticleSystem> WithChildren(bool withChildren)
        {
            if (!withChildren)
                return new[] { this };
            return GetComponentsInChildren<ParticleSystem>(true);
        }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in WithChildren(withChildren))
                ps.Begin();
        }

        void Begin()
        {
            awoken = true;
            if (paused)
            {
                paused = false;
                return;
            }
            if (playing)
                return;
            playing = true;
            playTime = 0f;
            count.carry = 0f;
        }

        public void Stop() { Stop(true); }

        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem ps in WithChildren(withChildren))
            {
                ps.awoken = true;
                ps.playing = false;
                ps.paused = false;
            }
        }

        public void Emit(int count)
        {
            this.count.Add(count, startLifetime, maxParticles);
        }

        void Step(float dt)
        {
            CheckAwake();
            if (!Live || paused)
                return;
            count.Age(dt);
            if (!playing)
                return;
            float before = playTime;
            playTime += dt;
            float emitUntil = loop ? playTime : Mathf.Min(playTime, duration);
            if (emissionEnabled && emissionRate > 0f && emitUntil > before)
            {
                count.carry += emissionRate * (emitUntil - before);
                int n = (int)count.carry;
                count.carry -= n;
                count.Add(n, startLifetime, maxParticles);
            }
            if (!loop && playTime >= duration && count.deaths.Count == 0)
                playing = false;
        }

        void CheckAwake()
        {
            if (awoken || !Live)
                return;
            awoken = true;
            if (playOnAwake)
                Begin();
        }

        internal override void OnAddedInternal() { Live<ParticleSystem>.All.Add(this); }

        internal override void OnCopied(Component source)
        {
            count = new ParticleCount();
            playing = false;
            paused = false;
            awoken = false;
            playTime = 0f;
            Live<ParticleSystem>.All.Add(this);
        }

        internal override void OnDestroyedInternal() { Live<ParticleSystem>.All.Remove(this); }
    }

    /// <summary>Legacy particle emitter: while emit is on it adds minEmission..maxEmission particles a second.</summary>
    public class ParticleEmitter : Component
    {
        ParticleCount count = new ParticleCount();

        static ParticleEmitter()
        {
            World.FrameStart += () =>
            {
                foreach (ParticleEmitter e in Live<ParticleEmitter>.All.ToArray())
                    e.Step(Time.deltaTime);
            };
        }

        public bool emit { get; set; } = true;
        public float minEmission { get; set; } = 50f;
        public float maxEmission { get; set; } = 50f;
        public float minEnergy { get; set; } = 3f;
        public float maxEnergy { get; set; } = 3f;
        public bool enabled { get; set; } = true;

        /// <summary>
        /// Every particle lives for the midpoint of minEnergy and maxEnergy. Unity's legacy emitter
        /// draws each particle's energy at random from that range.
        /// </summary>
        float Energy { get { return (minEnergy + maxEnergy) * 0.5f; } }

        void Step(float dt)
        {
            if (destroyed || gameObject == null || gameObject.isPrefab || gameObject.pending || !gameObject.activeInHierarchy || !enabled)
                return;
            count.Age(dt);
            if (!emit)
                return;
            // This emits at the midpoint of minEmission and maxEmission on every frame. Unity's
            // legacy emitter picks a random rate between the two, so here the count never varies
            // for a given setting.
            count.carry += (minEmission + maxEmission) * 0.5f * dt;
            int n = (int)count.carry;
            count.carry -= n;
            count.Add(n, Energy, int.MaxValue);
        }

        internal override void OnAddedInternal() { Live<ParticleEmitter>.All.Add(this); }

        internal override void OnCopied(Component source)
        {
            count = new ParticleCount();
            Live<ParticleEmitter>.All.Add(this);
        }

        internal override void OnDestroyedInternal() { Live<ParticleEmitter>.All.Remove(this); }
    }
}
