// Stand-in for UnityEngine.Random (Unity engine stand-in): seedable, repeatable random numbers, only the members the scripts call.
using System;

namespace UnityEngine
{
    // Backed by System.Random. Every run starts from the same seed (DefaultSeed) so runs are
    // repeatable; setting Random.seed (or calling InitState) restarts the sequence.
    public static class Random
    {
        public const int DefaultSeed = 0;

        // Resolution of value: 2^24 steps, the precision of a float mantissa.
        private const int ValueSteps = 1 << 24;

        private static readonly object sync = new object();
        private static int currentSeed = DefaultSeed;
        private static System.Random generator = new System.Random(DefaultSeed);

        public static int seed
        {
            get { lock (sync) { return currentSeed; } }
            set { InitState(value); }
        }

        public static void InitState(int newSeed)
        {
            lock (sync)
            {
                currentSeed = newSeed;
                generator = new System.Random(newSeed);
            }
        }

        // Uniform in 0..1, both ends included.
        public static float value
        {
            get
            {
                int n;
                lock (sync) { n = generator.Next(ValueSteps + 1); }
                return n / (float)ValueSteps;
            }
        }

        // Uniform float between min and max, both ends included.
        public static float Range(float min, float max)
        {
            float t = value;
            return min + (max - min) * t;
        }

        // Integer from min (included) to max (excluded). Returns min when min == max;
        // when max < min the result lies in max+1..min.
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            long span = (long)max - min;
            long r;
            lock (sync) { r = generator.NextInt64(Math.Abs(span)); }
            if (span > 0) return (int)(min + r);
            return (int)(min - r);
        }
    }
}
