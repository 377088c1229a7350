using UnityEngine;

/// <summary>
/// Holds only a flag; no behaviour is defined here.
/// </summary>
public class DisableOnServer : MonoBehaviour
{
	public bool destroyOnServer; // Is this object destroyed from play on servers ... like camera ouput.
}
