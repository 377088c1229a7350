/*
 * Caps the frame rate by sleeping the main thread in LateUpdate until 1/frameRateActive seconds of
 * real time have passed since the previous LateUpdate ended.
 */
using UnityEngine;

public class CapFPS : MonoBehaviour {
	public int frameRateIdle = 10;			// Frame rate at idle.
	public int frameRateActive = 400;		// Frame rate when under control.
	
	public bool forceCap;
	public bool forceNoCap;
	
	float oldTime;
	float theDeltaTimeActive;
	float curTime;
	float timeTaken;
	float lastFrameRateActive;
	
	public int FrameRateActive
	{
	    get { return frameRateActive; }
		set { frameRateActive = value; }
	}
		
	
	void Start(){
	
		theDeltaTimeActive = 1f / frameRateActive;
		
		lastFrameRateActive = frameRateActive;
		oldTime = Time.realtimeSinceStartup;
		
		
	}
	
	void LateUpdate(){
		
		curTime = Time.realtimeSinceStartup;
		
		timeTaken = (curTime - oldTime);
		
		float theDeltaTime = theDeltaTimeActive;
		
		// At 400 fps the interval is 0.0025 s, so a 0.001 s frame sleeps (int)1.5 = 1 ms, because
		// the cast drops part milliseconds.
		if (  timeTaken < theDeltaTime ) {
			
			 	System.Threading.Thread.Sleep( (int)( 1000*(theDeltaTime-timeTaken) ) );
		}
		
		// A rate set through FrameRateActive takes effect from the next frame.
		if ( frameRateActive != lastFrameRateActive ) { theDeltaTimeActive = 1f / frameRateActive; lastFrameRateActive = frameRateActive;}
		
		oldTime = Time.realtimeSinceStartup;
	}
	
	
}
