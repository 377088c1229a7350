/*
 * Logs a debug message with the host game object's name when Unity starts this component, and does
 * nothing else.
 */
using UnityEngine;

public class PlaneTransition : MonoBehaviour {

    #region fields

    /// <summary>
    /// Logging Facade for this class.
    /// </summary>
    private static readonly LoggingFacade log = new LoggingFacade(typeof(PlaneTransition));
    
    #endregion fields

    #region initialization

    /// <summary>
    /// Unity calls Start once, before the first Update, and only while the component is enabled.
    /// </summary>
    private void Start() {
        log.DebugFormat("{0}.PlaneTransition.Start() called", this.gameObject.name);
    }

    #endregion initialization
}
