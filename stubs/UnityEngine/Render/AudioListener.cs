// Unity engine stand-in: AudioListener, data only: the ears of the scene with the global volume and pause; nothing is heard.
namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
        /// <summary>The master volume, 0 to 1.</summary>
        public static float volume = 1f;

        /// <summary>While true, playing sources keep their place (AudioSource.StepAll does not move them).</summary>
        public static bool pause = false;
    }
}
