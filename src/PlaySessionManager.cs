using UnityEngine;

public class PlaySessionManager : MonoBehaviour
{
	private static readonly LoggingFacade log = new LoggingFacade(typeof(PlaySessionManager));

	public PlaySessionGameGroup[] playSessionGameGroups;

	// Static singleton property
	private static PlaySessionManager instance = null;
	public static PlaySessionManager Instance { get { return instance; } }
	
	private PlaySessionGameGroup currentPlaySession;
	
	void Awake ()
	{
		log.TraceFormat("{0}.Awake()", gameObject.name);
		
       	// First we check if there are any other instances conflicting
        if (instance != null && instance != this)
        {
            // If that is the case, we destroy this instance
            Destroy(gameObject);
            return;
        }
 		
       	// Here we save our singleton instance
        instance = this;
       	
       	// Furthermore we make sure that we don't destroy between scenes (this is optional)
        DontDestroyOnLoad(gameObject);
	}
	
	/// <summary>
	/// index must be a valid position in playSessionGameGroups, otherwise the array access throws.
	/// The session runs as a coroutine on this persistent object, and the previous
	/// currentPlaySession is replaced without being stopped.
	/// </summary>
	public void StartPlaySession(int index, GameGroupData gameGroup)
	{
		currentPlaySession = playSessionGameGroups[index];
		StartCoroutine(currentPlaySession.RunPlaySession(gameGroup));
	}
	
	/// <summary>
	/// Does nothing before the first StartPlaySession. The reference is kept after stopping, so
	/// repeated calls stop the same group again.
	/// </summary>
	public void EndCurrentPlaySession()
	{
		if (currentPlaySession != null)
		{
			currentPlaySession.StopPlaying();
		}
	}
}
