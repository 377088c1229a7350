/*
 * Shows a centered, draggable window about a newer game version while Version is set, and hides it
 * again once the player picks Download or Ignore. Awake keeps a single instance alive across scene
 * loads. Each OnGUI places the window on first draw, then draws it either as a fixed minimized
 * button or as an auto-laid-out window whose returned rectangle is kept. UpdateWindow fills in the
 * content and hands drag and resize to the base class. The buttons in RenderUpdate clear Version,
 * so the next OnGUI returns early.
 */
using System;

using UnityEngine;

/// <summary>
/// GUI informing about an available game update.
/// </summary>
public class GUIUpdateGame : ResizableWindow
{
    private static readonly LoggingFacade log = new LoggingFacade(typeof(GUIUpdateGame));

    /// <summary>
    /// The gui skin.
    /// </summary>
    public GUISkin skin;

    private static GUIUpdateGame instance = null;
    private VersionForUpdate version;
    /// <summary>
    /// Built on first use while drawing, by copying the label style of whichever skin is active at
    /// that moment. UpdateWindow sets this.skin first, so that skin's label is the one copied.
    /// </summary>
    private GUIStyle wrapStyleLabel;
    
    public float defaultWidth = 400;
    public float defaultHeight = 300;

    /// <summary>
    /// Kept across OnGUI passes so the change list stays scrolled between frames.
    /// </summary>
    private Vector2 scrollPosition = Vector2.zero;

    public VersionForUpdate Version {
        get {
            return this.version;
        }
        set {
            this.version = value;
        }
    }

    public GUIStyle WrapStyleLabel
    {
        get
        {
            if (this.wrapStyleLabel == null)
            {
                wrapStyleLabel = new GUIStyle(GUI.skin.label);
                wrapStyleLabel.wordWrap = true;
                wrapStyleLabel.alignment = TextAnchor.MiddleLeft;
            }

            return this.wrapStyleLabel;
        }
    }

    /// <summary>
    /// Gets the instance.
    /// </summary>
    public static GUIUpdateGame Instance
    {
        get
        {
            return GUIUpdateGame.instance;
        }
    }

    /// <summary>
    /// Awake the instance. Singleton.
    /// </summary>
    private void Awake()
    {
        log.TraceFormat("{0}.Awake()", this.gameObject.name);

        // A second copy destroys its whole game object, so only the first instance survives scene
        // loads and runs Initialize.
        if (GUIUpdateGame.instance != null && GUIUpdateGame.instance != this)
        {
            // don't allow multiple instances of GUIUpdateGame
            UnityEngine.Object.Destroy(this.gameObject); 
            return;
        }

        GUIUpdateGame.instance = this;

        UnityEngine.Object.DontDestroyOnLoad(this.gameObject);

        log.TraceFormat("{0}.Awake() finished", this.gameObject.name);

        this.Initialize();
    }

    private void Start()
    {
        base.Start();
        doResizeOnScreenResize = true;
    }

    public void OnGUI()
    {
        // Returning before the skin and depth are set means nothing is drawn while there is no
        // version to show.
        if (this.version == null)
        {
            return;
        }

        GUI.skin = this.skin;
        GUI.depth = this.myDepth;

        // A zero width marks a window that has not been placed yet. Example: on a 1024x768 screen
        // it starts at x 312, y 234 with size 400x300.
        if(this.window.width == 0)
        {
            // initialize
            this.window = new Rect((Screen.width - defaultWidth) * 0.5f,
                                    (Screen.height - defaultHeight) * 0.5f,
                                    defaultWidth,
                                    defaultHeight);
        }

        // When minimized, the rectangle stays fixed and is drawn with the button style. When
        // expanded, GUILayout.Window's returned rectangle is stored, so the window takes the size
        // its content lays out.
        if (this.Minimized)
        {
            GUI.Window(this.myHint,
                        this.window,
                        new GUI.WindowFunction(this.UpdateWindow),
                        "New Version Available",
                        this.Minimized ? GUI.skin.button : GUI.skin.window);
        }
        else
        {
            window = GUILayout.Window(this.myHint,
                                        this.window,
                                        new GUI.WindowFunction(this.UpdateWindow),
                                        "New Version Available",
                                        this.Minimized ? GUI.skin.button : GUI.skin.window);
        }

    }

    /// <summary>
    /// Updates the window contents.
    /// </summary>
    /// <param name='id'>
    /// Identifier.
    /// </param>
    public void UpdateWindow(int id)
    {
        GUI.skin = this.skin;

        // A minimized window shows no content but can still be dragged or resized.
        if (!this.Minimized)
        {
            this.RenderUpdate();
        }

        this.HandleDragOrResize(id);
    }

    /// <summary>
    /// Renders the update.
    /// </summary>
    private void RenderUpdate()
    {
        // Button clicks only set this flag. Version is cleared after the change list has been
        // drawn, so the rest of this pass still reads a valid version.
        bool clearUpdateInformation = false;

        if (this.version != null && this.version.NeedsUpdate)
        {
            // Headline & Info
            GUIStyle labelBigStyle = new GUIStyle(GUI.skin.FindStyle("levelmaintitle"));
            GUIStyle labelMiddleStyle = new GUIStyle(GUI.skin.FindStyle("singleplayerhudlevel"));
            GUIStyle labelSmallStyle = new GUIStyle(GUI.skin.FindStyle("singleplayerhudstats"));

            // headline
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.Label("New Version Available!", labelBigStyle);
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();

            // version info
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.Label(string.Format("Current version: {0}", this.version.CurrentVersion), labelMiddleStyle);
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();

            // available since
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            // The "d" format prints the short date pattern of the current culture.
            GUILayout.Label(string.Format("Available Since: {0}", this.version.AvailableSince.ToString("d")), labelSmallStyle);
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();

            // version you have installed
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.Label(string.Format("Your version: {0}", this.version.InstalledVersion), labelSmallStyle);
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();

            GUILayout.Space(15f);

            // Download Button
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.Space(50f);

            // Both buttons only clear this window's Version. Nothing here records the choice, so
            // assigning a version again shows the window again.
            if (GUILayout.Button("Download Update", GUILayout.Width(120f)))
            {
                WebAccess.Instance.OpenDownloadPage();
                clearUpdateInformation = true;
            }

            GUILayout.Space(30f);

            if (GUILayout.Button("Ignore Update", GUILayout.Width(120f)))
            {
                clearUpdateInformation = true;
            }

            GUILayout.Space(50f);
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();

            GUILayout.Space(3f);

            // Info
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.Label("Improvements:", labelSmallStyle);
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();

            GUILayout.Space(8f);

            this.scrollPosition = GUILayout.BeginScrollView(this.scrollPosition);

            foreach (string improvement in this.version.Changes)
            {
                GUILayout.BeginHorizontal();

                // An empty entry renders a blank label instead of a bullet, so blank lines in
                // Changes act as gaps between groups.
                if (!string.Empty.Equals(improvement))
                {
                    GUILayout.Label("-");
                    GUILayout.Label(improvement, this.WrapStyleLabel);
                    GUILayout.FlexibleSpace();
                }
                else
                {
                    GUILayout.Label(" ");
                }

                GUILayout.EndHorizontal();

                GUILayout.Space(2f);
            }

            GUILayout.FlexibleSpace();
            GUILayout.EndScrollView();
        }

        if(clearUpdateInformation)
        {
            this.version = null;
        }
    }
}
