/*
 * Gives an immediate-mode GUI window title-bar dragging, bottom-right corner resizing and
 * double-click minimizing, working on the protected window rect. Position and minimized flag are
 * stored in GamePreferences under keys built from the GameObject name, read back in Start and
 * written on mouse up and on toggling. Initialize sets the control hint and the screen-size
 * baseline. HandleDragOrResize takes the window's ID, handles one GUI event, rescales the rect
 * after a screen size change, and clamps it to the screen.
 */
#region Using Directives

using System;
using UnityEngine;

#endregion

public class ResizableWindow : MonoBehaviour {
    private enum DragMode {
        Undefined = -1,
        Dragging = 1,
        Resizing = 2
    }

    public int myDepth;
    public float minWidth = 200;
    public float minHeight = 100;
    public bool minimized;
    public float minimizedHeight = 25;
    /// <summary>
    /// Hint for GetControlID; defaults to the hash of the object name, so each named window gets
    /// its own stable control.
    /// </summary>
    protected int myHint;
    protected bool doResizeOnScreenResize = true;

    /// <summary>
    /// Window rect in screen pixels, used for drawing, hit tests and persistence.
    /// </summary>
    protected Rect window = new Rect(0, 0, 0, 0);
    /// <summary>
    /// Height before minimizing, restored when the window is expanded again.
    /// </summary>
    private float lastWindowsHeight;

    /*
     * Used to detect screen size changes
     */
    private Vector2 lastScreenSize = Vector2.zero;
    /// <summary>
    /// Chosen on mouse down and read by the following drag events.
    /// </summary>
    private DragMode currentDragMode = DragMode.Undefined;

    public bool Minimized {
        get { return minimized; }
        set { minimized = value; }
    }

    private static readonly LoggingFacade log = new LoggingFacade(typeof (ResizableWindow));

    protected void Initialize() {
        log.DebugFormat("{0}.ResizableWindow.Initialize() called", gameObject.name);
        if (myHint == 0) {
            myHint = gameObject.name.GetHashCode();
        }

        // A zero vector marks the baseline as unset; the baseline is needed to scale the window
        // when the screen size changes.
        if (lastScreenSize == Vector2.zero) {
            InitLastScreenSize();
        }
    }

    /// <summary>
    /// Saved values replace the current ones, and the current values serve as defaults when no
    /// saved entry exists.
    /// </summary>
    protected void Start() {
        // Load Window position if it exists
        window = GamePreferences.Instance.GetRect(
            string.Format("window.pos.{0}", gameObject.name),
            window);
        minimized = GamePreferences.Instance.GetBool(
            string.Format("window.minimized.{0}", gameObject.name),
            minimized);
    }

    public void HandleDragOrResize(int windowID) {
        // Requested on every event so the same ID can hold hotControl across the press, drags and
        // release.
        int id = GUIUtility.GetControlID(myHint, FocusType.Native);

        Event e = Event.current;
        var position = e.mousePosition;
        // Mouse positions inside a window function are window-local, so the window origin is added
        // for screen hit tests; the title bar is the top minimizedHeight pixels.
        var globalPosition = new Vector2(position.x + window.x, position.y + window.y);
        var titleBar = new Rect(window.x, window.y, window.width, minimizedHeight);


        switch (e.GetTypeForControl(id)) {
            case EventType.MouseDown:
                if (e.clickCount == 2) {
                    if (titleBar.Contains(globalPosition)) {
                        minimized = !minimized;
                        GamePreferences.Instance.SetBool(
                            string.Format("window.minimized.{0}", gameObject.name),
                            minimized);

                        if (minimized) {
                            GUI.BringWindowToBack(windowID);

                            // remember height and resize
                            lastWindowsHeight = window.height;
                            window = new Rect(window.x, window.y, window.width, minimizedHeight);
                        } else {
                            GUI.BringWindowToFront(windowID);

                            // resize to remembered height
                            window = new Rect(window.x, window.y, window.width, lastWindowsHeight);
                        }
                    }
                } else {
                    if (window.Contains(globalPosition)) {
                        GUI.BringWindowToFront(windowID);

                        // The resize grip is the bottom-right 20 by 20 pixel corner in
                        // window-local coordinates and is disabled while minimized. Taking
                        // hotControl and using the event routes the following drags here.
                        if (!minimized
                            && position.x > window.width - 20
                            && position.x < window.width
                            && position.y > window.height - 20
                            && position.y < window.height) {
                            currentDragMode = DragMode.Resizing;
                            GUIUtility.hotControl = id;
                            e.Use();
                        } else if (titleBar.Contains(globalPosition)) {
                            currentDragMode = DragMode.Dragging;
                            GUIUtility.hotControl = id;
                            e.Use();
                        }
                    }
                }
                break;
            // Any mouse up reaching this control saves the rect, whether or not it was dragged.
            case EventType.MouseUp:
                if (GUIUtility.hotControl == id) {
                    GUIUtility.hotControl = 0;
                }
                GamePreferences.Instance.SetRect(string.Format("window.pos.{0}", gameObject.name), window);
                break;
            case EventType.MouseDrag:
                if (GUIUtility.hotControl != id) {
                    break;
                }
                if (currentDragMode == DragMode.Resizing) {
                    float width = window.width;
                    float height = window.height;

                    // Width and height grow by the drag delta only while the pointer is beyond the
                    // minimum size.
                    if (globalPosition.x > minWidth) {
                        width += e.delta.x;
                    }
                    if (e.mousePosition.y > minHeight) {
                        height += e.delta.y;
                    }

                    window = new Rect(window.x, window.y, width, height);
                } else if (currentDragMode == DragMode.Dragging) {
                    window = new Rect(
                        window.x + e.delta.x,
                        window.y + e.delta.y,
                        window.width,
                        window.height);
                }
                break;
        }

        // After a screen size change the rect is scaled proportionally: going from 1280 to 1920
        // wide turns x 100 and width 300 into 150 and 450.
        if (lastScreenSize.x != Screen.width || lastScreenSize.y != Screen.height) {
            if (doResizeOnScreenResize) {
                // Changes in Screen size!
                // Resize all windows accordingly
                window = new Rect(
                    window.x*Screen.width/lastScreenSize.x,
                    window.y*Screen.height/lastScreenSize.y,
                    window.width*Screen.width/lastScreenSize.x,
                    window.height*Screen.height/lastScreenSize.y);

                InitLastScreenSize();
            }
        }

        // Make sure window is not outside of screen
        window = new Rect(
            Mathf.Clamp(window.x, 0, Screen.width - window.width),
            Mathf.Clamp(window.y, 0, Screen.height - window.height),
            Mathf.Clamp(window.width, minWidth, Screen.width),
            Mathf.Clamp(window.height, minimized ? minimizedHeight : minHeight, Screen.height));
    }

    public void InitLastScreenSize() {
        lastScreenSize.x = Screen.width;
        lastScreenSize.y = Screen.height;
    }
};
