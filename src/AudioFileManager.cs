using UnityEngine;

/// <summary>
/// Holds a numbered set of sound files, such as the voice lines of one tutorial step. A set is
/// found by the name of the GameObject that carries it.
/// </summary>
public class AudioFileManager : MonoBehaviour {

	private static readonly LoggingFacade log = new LoggingFacade(typeof(AudioFileManager));

	/// <summary> The files, indexed by their number. </summary>
	public AudioSource[] audioFiles;

	/// <summary> The set on the active GameObject with this name, or null if there is none. </summary>
	public static AudioFileManager GetInstanceByName(string name) {
		GameObject holder = GameObject.Find(name);
		if (holder == null) {
			log.WarnFormat("No audio files named {0}", name);
			return null;
		}
		return holder.GetComponent<AudioFileManager>();
	}

	public AudioSource GetFile(int index) {
		return audioFiles[index];
	}
}
