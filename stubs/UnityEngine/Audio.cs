// Stand-in for Unity's UnityEngine API (audio): a plain engine stand-in, not Unity. Nothing is heard:
// sources keep the state of what would be playing, on the game clock.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

    /// <summary>Sound data by its size: length = samples / frequency.</summary>
    public sealed class AudioClip : Object
    {
        AudioClip() { }

        public int samples { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency <= 0 ? 0f : (float)samples / frequency; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (lengthSamples <= 0)
                throw new ArgumentException("Length of created clip must be larger than 0");
            if (channels <= 0)
                throw new ArgumentException("Number of channels in created clip must be greater than 0");
            if (frequency <= 0)
                throw new ArgumentException("Frequency in created clip must be greater than 0");
            // Channels and stream are checked or dropped here, so the clip has no channels
            // property, as Unity's does.
            return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
        }
    }

    public sealed class AudioListener : Behaviour
    {
        static AudioListener()
        {
            World.Reset += () => volume = 1f;
        }

        public static float volume { get; set; } = 1f;
    }

    /// <summary>
    /// A sound source. Play starts the clip on the game clock (Time.time); it plays until
    /// clip.length / |pitch| has passed, or for ever when looping. Nothing plays while the source is
    /// disabled or its object inactive.
    /// </summary>
    public sealed class AudioSource : Behaviour
    {
        static readonly List<AudioSource> awaiting = new List<AudioSource>();

        AudioClip clipData;
        float pitchValue = 1f;
        bool playing;
        bool paused;
        bool everStarted;
        float startTime;
        float pausedPosition;

        /// <summary>Clips given to PlayOneShot, oldest first (for the host to read).</summary>
        internal List<AudioClip> oneShots = new List<AudioClip>();

        static AudioSource()
        {
            World.Reset += () => awaiting.Clear();
            World.FrameStart += () =>
            {
                foreach (AudioSource s in awaiting.ToArray())
                    s.CheckAwake();
            };
        }

        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; } = AudioRolloffMode.Logarithmic;
        public bool ignoreListenerVolume { get; set; }
        public bool bypassEffects { get; set; }

        public AudioClip clip
        {
            get { return clipData; }
            set
            {
                if (ReferenceEquals(clipData, value))
                    return;
                clipData = value;
                playing = false;
                paused = false;
                pausedPosition = 0f;
            }
        }

        public float pitch
        {
            get { return pitchValue; }
            set
            {
                float position = time;
                pitchValue = value;
                if (playing && !paused)
                    startTime = Time.time - position / Speed;
            }
        }

        float Speed { get { return Mathf.Max(Mathf.Abs(pitchValue), 1e-6f); } }

        bool Live { get { return !destroyed && gameObject != null && !gameObject.isPrefab && !gameObject.pending && isActiveAndEnabled; } }

        /// <summary>Seconds into the clip.</summary>
        public float time
        {
            get
            {
                CheckAwake();
                if (paused)
                    return pausedPosition;
                if (!playing || clipData == null)
                    return 0f;
                float position = (Time.time - startTime) * Speed;
                if (position < 0f)
                    return 0f;
                if (loop && clipData.length > 0f)
                    return position % clipData.length;
                return position < clipData.length ? position : 0f;
            }
            set
            {
                if (paused)
                    pausedPosition = value;
                else if (playing)
                    startTime = Time.time - value / Speed;
            }
        }

        public bool isPlaying
        {
            get
            {
                CheckAwake();
                if (!playing || paused || clipData == null || !Live)
                    return false;
                if (!loop && pitchValue != 0f && Time.time >= startTime + clipData.length / Speed)
                {
                    playing = false;
                    return false;
                }
                return true;
            }
        }

        public void Play() { Begin(0f); }

        void Begin(float delay)
        {
            everStarted = true;
            awaiting.RemoveAll(s => ReferenceEquals(s, this));
            if (clipData == null)
                return;
            if (paused && delay <= 0f)
            {
                UnPause();
                return;
            }
            paused = false;
            playing = true;
            startTime = Time.time + delay;
        }

        public void Stop()
        {
            playing = false;
            paused = false;
            pausedPosition = 0f;
        }

        public void Pause()
        {
            if (!isPlaying)
                return;
            pausedPosition = time;
            paused = true;
        }

        public void UnPause()
        {
            if (!paused)
                return;
            paused = false;
            startTime = Time.time - pausedPosition / Speed;
        }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null)
            {
                Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
                return;
            }
            // This stub only records the clip and ignores volumeScale; Unity plays the clip over
            // the source at that scale without changing the source's clip.
            oneShots.Add(clip);
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            var go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.spatialBlend = 1f;
            source.volume = volume;
            source.Play();
            Destroy(go, clip.length * (Time.timeScale < 0.01f ? 0.01f : Time.timeScale));
        }

        // ---- play on awake: the first time the source is live, once ----
        void Await()
        {
            if (!awaiting.Exists(s => ReferenceEquals(s, this)))
                awaiting.Add(this);
        }

        void CheckAwake()
        {
            if (everStarted || destroyed || (gameObject != null && gameObject.isPrefab))
            {
                awaiting.RemoveAll(s => ReferenceEquals(s, this));
                return;
            }
            if (!Live)
                return;
            everStarted = true;
            awaiting.RemoveAll(s => ReferenceEquals(s, this));
            if (playOnAwake && clipData != null)
                Begin(0f);
        }

        internal override void OnAddedInternal() { Await(); }

        internal override void OnCopied(Component source)
        {
            playing = false;
            paused = false;
            everStarted = false;
            pausedPosition = 0f;
            oneShots = new List<AudioClip>();
            Await();
        }

        internal override void OnEnabledChanged()
        {
            if (!enabled)
                Stop();
        }

        internal override void OnDestroyedInternal() { awaiting.RemoveAll(s => ReferenceEquals(s, this)); }
    }
}
