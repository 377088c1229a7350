// Unity engine stand-in: AudioClip, data only: a name and a length in samples; there is no sound data.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private int sampleCount;
        private int sampleRate;

        private AudioClip() { }

        /// <summary>Length in seconds: samples / frequency.</summary>
        public float length { get { return sampleRate > 0 ? (float)sampleCount / sampleRate : 0f; } }

        /// <summary>Makes a clip of lengthSamples samples at frequency samples a second (Unity 5 form).</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
            var clip = new AudioClip();
            clip.name = name;
            clip.sampleCount = lengthSamples < 0 ? 0 : lengthSamples;
            clip.sampleRate = frequency;
            return clip;
        }
    }
}
