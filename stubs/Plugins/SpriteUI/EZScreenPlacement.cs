// Stand-in for the sprite UI kit's EZScreenPlacement (an outside Unity asset): places its object relative to a screen edge.
using System;
using UnityEngine;

/// <summary>
/// Keeps its object at a pixel position relative to an edge or the centre of the screen, turned into
/// a world position by the render camera.
/// </summary>
public class EZScreenPlacement : MonoBehaviour
{
    /// <summary>The horizontal anchor: the left edge, the right edge or the middle of the screen.</summary>
    public enum HORIZONTAL_ALIGN
    {
        SCREEN_LEFT,
        SCREEN_RIGHT,
        SCREEN_CENTER
    }

    /// <summary>The vertical anchor: the top edge, the bottom edge or the middle of the screen.</summary>
    public enum VERTICAL_ALIGN
    {
        SCREEN_TOP,
        SCREEN_BOTTOM,
        SCREEN_CENTER
    }

    /// <summary>What screenPos is measured from.</summary>
    [Serializable]
    public class RelativeTo
    {
        public HORIZONTAL_ALIGN horizontal = HORIZONTAL_ALIGN.SCREEN_LEFT;
        public VERTICAL_ALIGN vertical = VERTICAL_ALIGN.SCREEN_TOP;
    }

    /// <summary>The camera that turns screen into world positions; the main camera when left empty.</summary>
    public Camera renderCamera;

    /// <summary>Pixels from the anchor (x to the right, y up) and z the distance in front of the camera.</summary>
    public Vector3 screenPos = new Vector3(0f, 0f, 1f);

    public RelativeTo relativeTo = new RelativeTo();

    /// <summary>The screen-position animation that runs now; an older one stops when a new one starts.</summary>
    internal AnimateScreenPosition activeAnimation;

    /// <summary>Gives the placement its camera again: the one set, else the main camera.</summary>
    public void SetCamera() {
        if (renderCamera == null) {
            renderCamera = Camera.main;
        }
    }

    /// <summary>Moves the object to pos, measured from the anchor.</summary>
    public void PositionOnScreen(Vector3 pos) {
        screenPos = pos;
        PositionOnScreen();
    }

    /// <summary>Where the object is now: pixels from the bottom left of the screen, z kept.</summary>
    internal Vector3 ScreenPoint {
        get { return ScreenPointOf(screenPos); }
    }

    /// <summary>Moves the object to screenPos for the current screen size.</summary>
    public void PositionOnScreen() {
        Vector3 point = ScreenPointOf(screenPos);
        if (renderCamera != null) {
            transform.position = renderCamera.ScreenToWorldPoint(point);
        } else {
            transform.position = point;
        }
    }

    /// <summary>The screen point (pixels from the bottom left, z kept) of a position measured from the anchor.</summary>
    private Vector3 ScreenPointOf(Vector3 pos) {
        float x = pos.x;
        switch (relativeTo.horizontal) {
            case HORIZONTAL_ALIGN.SCREEN_RIGHT:
                x += Screen.width;
                break;
            case HORIZONTAL_ALIGN.SCREEN_CENTER:
                x += Screen.width * 0.5f;
                break;
        }
        float y = pos.y;
        switch (relativeTo.vertical) {
            case VERTICAL_ALIGN.SCREEN_TOP:
                y += Screen.height;
                break;
            case VERTICAL_ALIGN.SCREEN_CENTER:
                y += Screen.height * 0.5f;
                break;
        }
        return new Vector3(x, y, pos.z);
    }
}
