/*
 * Forwards Unity's visibility callbacks for this object to a receiver component. Awake checks once
 * that the receiver is a DelegateVisibilityReceiver.
 */
using UnityEngine;

[AddComponentMenu("ValnoLor/Quality Manager/Delegate Visibility Events")]
public class DelegateVisibilityEvents : MonoBehaviour {
    public MonoBehaviour receiver;
    private DelegateVisibilityReceiver internalReceiver;

    public void Awake() {
        if (receiver == null) {
            Debug.LogWarning(string.Format("{0} has no visibility receiver!", name));
            return;
        }
        // A receiver of any other type only triggers a warning and is left unused, so both
        // callbacks then do nothing.
        if (!(receiver is DelegateVisibilityReceiver)) {
            Debug.LogWarning(string.Format("Visibility receiver of {0} is no DelegateVisibilityReceiver!", name));
            return;
        }
        internalReceiver = (DelegateVisibilityReceiver)receiver;
    }

    public void OnBecameVisible() {
        if (internalReceiver != null)
            internalReceiver.OnBecameVisible();
    }

    public void OnBecameInvisible() {
        // The invisibility callback is forwarded only while this object's renderer is enabled.
        if (renderer.enabled && internalReceiver != null)
            internalReceiver.OnBecameInvisible();
    }
}
