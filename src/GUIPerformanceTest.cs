/*
 * Test overlay that shows the screen size and the quality manager's performance string and offers
 * buttons to step the quality level. Taps in fixed screen regions toggle the panels, toggle the
 * listed objects or load the next scene.
 */
using UnityEngine;
using System.Collections;

public class GUIPerformanceTest : MonoBehaviour
{
    public GUISkin skin;

    public string nextScene = "AStartup__Mobile";

    public GameObject[] objectsToDisable = new GameObject[1];
    private bool objectsDisabled;

    private bool loading;

    /// <summary>
    /// Counts frames in Update and is reset when loading starts, so the loading label shows how
    /// many frames the load has taken so far.
    /// </summary>
    private int counter;

    private bool showHUDStats = true;
    private bool showQualityControl = true;

    private void Update()
    {
        counter++;
        if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began))
        {
            Vector2 finger = Input.touchCount > 0 ? Input.GetTouch(0).position : (Vector2)Input.mousePosition;
            // Input positions count from the bottom of the screen, while the tap zones below count
            // from the top, like GUI rectangles. A tap at y = Screen.height - 150 becomes 150 and
            // falls in the objects zone.
            finger.y = Screen.height - finger.y;
            if (finger.x < 100 && finger.y < 100)
                showHUDStats = !showHUDStats;
            if (100 < finger.x && finger.x < 200 && finger.y < 100)
                showQualityControl = !showQualityControl;
            if (finger.x < 100 && 100 < finger.y && finger.y < 200)
            {
                objectsDisabled = !objectsDisabled;
                foreach (GameObject go in objectsToDisable)
                    if (go != null)
                        go.SetActiveRecursively(!objectsDisabled);
            }
            // A tap while loading starts no second load.
            if (!loading && 200 < finger.x && finger.x < 300 && finger.y < 100 && nextScene != null)
            {
                loading = true;
                counter = 0;
                StartCoroutine(LoadNewLevel());
            }
        }
    }

    private IEnumerator LoadNewLevel()
    {
        // Two frames end before the load is requested, so OnGUI gets to draw the loading label
        // first.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        Application.LoadLevelAsync(nextScene);
    }

    private void OnGUI()
    {
        if (skin != null)
            GUI.skin = skin;

        if (loading)
        {
            GUI.Label(new Rect(10, 10, 600, 30), string.Format("Loading scene: {0} ({1} frames)", nextScene, counter));
        }
        else
        {
            if (showHUDStats)
            {
                GUI.Label(new Rect(10, 10, 600, 30), string.Format("{0}x{1} | {2}", Screen.width, Screen.height, QualityManager.Instance.PerformanceString));
            }
            if (showQualityControl)
            {
                // These buttons sit between 100 and 200 on both axes, a region that none of the
                // tap zones in Update covers.
                if (GUI.Button(new Rect(100, 100, 100, 100), "Faster"))
                {
                    QualitySettings.DecreaseLevel();
                    QualityManager.Instance.ResetMinMax();
                }
                if (GUI.Button(new Rect(200, 100, 100, 100), "Better"))
                {
                    QualitySettings.IncreaseLevel();
                    QualityManager.Instance.ResetMinMax();
                }
            }
        }
    }
}
