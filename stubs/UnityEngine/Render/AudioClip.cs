// Unity engine stand-in: AudioClip, data only: a name and a length in samples; there is no sound data.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private int sampleCount;
        private int channelCount;
        private int sampleRate;

        private AudioClip() { }

        /// <summary>Length in seconds: samples / frequency.</summary>
        public float length { get { return sampleRate > 0 ? (float)sampleCount / sampleRate : 0f; } }

        public int samples { get { return sampleCount; } }

        public int channels { get { return channelCount; } }

        public int frequency { get { return sampleRate; } }

        public bool isReadyToPlay { get { return true; } }

        /// <summary>Makes a clip of lengthSamples samples at frequency samples a second (Unity 5 form).</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
            var clip = new AudioClip();
            clip.name = name;
            clip.sampleCount = lengthSamples < 0 ? 0 : lengthSamples;
            clip.channelCount = channels;
            clip.sampleRate = frequency;
            return clip;
        }

        /// <summary>The Unity 3/4 form with the 3D flag.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream) {
            return Create(name, lengthSamples, channels, frequency, stream);
        }
    }
}
