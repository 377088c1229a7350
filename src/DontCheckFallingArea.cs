/*
 * Component that requires a BoxCollider and only logs its object's name when it starts.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class DontCheckFallingArea : MonoBehaviour {
	
	private static readonly LoggingFacade log = new LoggingFacade(typeof(DontCheckFallingArea));
	
	private void Start() {
		log.DebugFormat("{0}.DontCheckFallingArea.Start() called", gameObject.name);
	}
}
