// Stand-in for the sprite UI kit's plain sprite (an outside Unity asset): the base of the sprite-UI controls; data only, nothing drawn.
using UnityEngine;

/// <summary>
/// A sprite drawn by a camera: keeps the camera it renders with and whether it is hidden.
/// Every sprite-UI control derives from it; its Awake makes the sprite UI visible to the host.
/// As in the kit, the sprite is drawn by a renderer on its object.
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
public class UISprite : MonoBehaviour
{
    /// <summary>The camera the sprite is drawn with; the main camera when left empty.</summary>
    public Camera renderCamera;

    private bool hidden;

    /// <summary>True while hidden by Hide(true).</summary>
    public bool IsHidden {
        get { return hidden; }
    }

    protected virtual void Awake() {
        SpriteUIHost.Register();
    }

    /// <summary>Gives the sprite its camera again: the one set, else the main camera.</summary>
    public void SetCamera() {
        if (renderCamera == null) {
            renderCamera = Camera.main;
        }
    }

    /// <summary>Hides (true) or shows (false) the sprite; its renderer, if any, follows.</summary>
    public void Hide(bool tf) {
        hidden = tf;
        if (renderer != null) {
            renderer.enabled = !tf;
        }
    }
}
