using UnityEngine;

/// <summary>
/// Sits on the root of a wall or wall-joint prefab and hands out the material of the renderer that
/// carries the wall colour, which may be a child of the root.
/// </summary>
public class RootGODelegator : MonoBehaviour {

	/// <summary> The renderer whose material takes the owner's wall colour; the first renderer of the prefab if not set. </summary>
	public Renderer colorRenderer;

	private void Awake() {
		if (colorRenderer == null) {
			colorRenderer = GetComponentInChildren<Renderer>();
		}
	}

	/// <summary>
	/// The renderer's own material instance, so a colour set on it changes only this wall.
	/// </summary>
	public Material ColorMaterial {
		get { return colorRenderer.material; }
	}
}
