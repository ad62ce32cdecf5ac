// Stand-in for Unity's UnityEngine API (math types): a plain engine stand-in, not Unity.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity's global seedable random generator (xorshift128, seeded the way Unity seeds it).
    /// Setting seed (or calling InitState) restarts the sequence; the same seed gives the same
    /// sequence. Until then it is seeded from the clock, like Unity at start-up.
    /// </summary>
    public sealed class Random
    {
        private static uint s0;
        private static uint s1;
        private static uint s2;
        private static uint s3;
        private static int currentSeed;

        static Random()
        {
            InitState(Environment.TickCount);
        }

        /// <summary>The seed last given; setting it re-seeds the generator.</summary>
        public static int seed
        {
            get { return currentSeed; }
            set { InitState(value); }
        }

        public static void InitState(int seed)
        {
            currentSeed = seed;
            s0 = (uint)seed;
            s1 = s0 * 1812433253u + 1u;
            s2 = s1 * 1812433253u + 1u;
            s3 = s2 * 1812433253u + 1u;
        }

        private static uint NextUInt()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1;
            s1 = s2;
            s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        /// <summary>A float in 0..1, both ends included.</summary>
        public static float value
        {
            get { return (NextUInt() & 0x7FFFFFu) / 8388607f; }
        }

        /// <summary>A float in min..max, both ends included.</summary>
        public static float Range(float min, float max)
        {
            float t = value;
            return min + (max - min) * t;
        }

        /// <summary>An int in min..max-1 (max excluded); min when min == max.</summary>
        public static int Range(int min, int max)
        {
            if (min < max)
            {
                uint span = (uint)((long)max - min);
                return (int)(min + (long)(NextUInt() % span));
            }
            if (min > max)
            {
                uint span = (uint)((long)min - max);
                return (int)(min - (long)(NextUInt() % span));
            }
            return min;
        }
    }
}
