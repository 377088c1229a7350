// Unity engine stand-in: AudioSettings and AudioSpeakerMode, data only: the speaker mode is stored, nothing is heard.
namespace UnityEngine
{
    public enum AudioSpeakerMode
    {
        Raw = 0,
        Mono = 1,
        Stereo = 2,
        Quad = 3,
        Surround = 4,
        Mode5point1 = 5,
        Mode7point1 = 6,
        Prologic = 7
    }

    public static class AudioSettings
    {
        /// <summary>The chosen speaker mode (Stereo at start); setting it only stores it.</summary>
        public static AudioSpeakerMode speakerMode = AudioSpeakerMode.Stereo;

        /// <summary>What the sound driver offers: plain stereo, as there is no sound device.</summary>
        public static AudioSpeakerMode driverCaps { get { return AudioSpeakerMode.Stereo; } }

        public static int outputSampleRate = 44100;
    }
}
