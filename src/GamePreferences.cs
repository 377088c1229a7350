/*
 * Keeps one persistent instance that reads and writes PlayerPrefs and logs each access at trace
 * level. Colors, rectangles and vectors are split into one float key per component by suffixing
 * the key. Booleans are stored as ints and dates as invariant-culture strings of minute precision.
 */
using System;
using System.Globalization;
using UnityEngine;

/// Central class for reading and writing game preferences.
[AddComponentMenu("ValnoLor/Common/Game Preferences")]
public class GamePreferences : MonoBehaviour
{

	private static readonly LoggingFacade log = new LoggingFacade (typeof(GamePreferences));
    private static GamePreferences instance = null;

    /// Singleton instance of GamePreferences
    public static GamePreferences Instance {
        // Null until an instance has run Awake.
        get { return instance; }
    }

	// Use this for initialization
	void Awake ()
	{
		log.TraceFormat("{0}.Awake()", name);
        // The first instance to wake becomes the singleton and survives scene loads. Any later
        // copy destroys its whole game object, so other components on that object are destroyed
        // too.
        if (instance != null && instance != this) {
            DestroyObject(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);
		log.TraceFormat("{0}.Awake() finished", name);
	}

    #region publics
    public void SetColor(string key, Color val)
    {
        // SetColor("tint", c) writes tint.r, tint.g, tint.b and tint.a. GetColor reads the same
        // four keys and falls back per component, so a partly stored color mixes stored and
        // default values.
        SetFloat(key + ".r", val.r);
        SetFloat(key + ".g", val.g);
        SetFloat(key + ".b", val.b);
        SetFloat(key + ".a", val.a);
    }

    public Color GetColor(string key, Color defVal)
    {
        return new Color(
            GetFloat(key + ".r", defVal.r),
            GetFloat(key + ".g", defVal.g),
            GetFloat(key + ".b", defVal.b),
            GetFloat(key + ".a", defVal.a)
            );
    }

    public void SetRect(string key, Rect val)
    {
        SetFloat(key + ".x", val.x);
        SetFloat(key + ".y", val.y);
        SetFloat(key + ".width", val.width);
        SetFloat(key + ".height", val.height);
    }

    public Rect GetRect(string key, Rect defVal)
    {
        return new Rect(
            GetFloat(key + ".x", defVal.x),
            GetFloat(key + ".y", defVal.y),
            GetFloat(key + ".width", defVal.width),
            GetFloat(key + ".height", defVal.height)
            );
    }

    public void SetVector3(string key, Vector3 val)
    {
        SetFloat(key + ".x", val.x);
        SetFloat(key + ".y", val.y);
        SetFloat(key + ".z", val.z);
    }

    public Vector3 GetVector3(string key, Vector3 defVal)
    {
        return new Vector3(
            GetFloat(key + ".x", defVal.x),
            GetFloat(key + ".y", defVal.y),
            GetFloat(key + ".z", defVal.z)
            );
    }

    public void SetBool(string key, bool val)
    {
        SetInt(key, val ? 1 : 0);
    }

    public bool GetBool(string key, bool defVal)
    {
        // Any stored value other than 1 reads as false, for example 2. A missing key yields
        // defVal, because the default is first encoded as 1 or 0.
        return GetInt(key, defVal ? 1 : 0) == 1;
    }

    public void SetDateTime(string key, DateTime value)
    {
        // Seconds and smaller parts are dropped, so a value read back can differ from the one
        // written by up to a minute.
        SetString(key, value.ToString("yyyy-MM-dd HH:mm",CultureInfo.InvariantCulture));
    }

    public DateTime GetDateTime(string key, DateTime defVal)
    {
        var stored = GetString(key, null);
        // Stored text must match the write format exactly; anything else makes ParseExact throw a
        // FormatException instead of returning defVal.
        return stored == null
            ? defVal
            : DateTime.ParseExact(stored, "yyyy-MM-dd HH:mm",CultureInfo.InvariantCulture);
    }

    public void SetInt(string key, int val)
    {
        PlayerPrefs.SetInt(key, val);
		log.TraceFormat("SetInt({0}, {1})", key, val);
    }

    public int GetInt(string key, int defVal)
    {
        var val = PlayerPrefs.GetInt(key, defVal);
		log.TraceFormat("GetInt({0}, {1}) -> {2}", key, defVal, val);
        return val;
    }

    public void SetFloat(string key, float val)
    {
        PlayerPrefs.SetFloat(key, val);
		log.TraceFormat("SetFloat({0}, {1})", key, val);
    }

    public float GetFloat(string key, float defVal)
    {
        var val = PlayerPrefs.GetFloat(key, defVal);
		log.TraceFormat("GetFloat({0}, {1}) -> {2}", key, defVal, val);
        return val;
    }
    public void SetString(string key, string val)
    {
        PlayerPrefs.SetString(key, val);
		log.TraceFormat("SetString({0}, {1})", key, val);
    }

    public string GetString(string key, string defVal)
    {
		string result = PlayerPrefs.GetString(key, defVal);
		log.TraceFormat("GetString({0}, {1}) -> {2}", key, defVal, result);
		return PlayerPrefs.GetString(key, defVal);
    }

    public bool HasKey(string key)
    {
        var val = PlayerPrefs.HasKey(key);
		log.TraceFormat("HasKey({0}) -> {1}", key, val);
        return val;
    }

    public void DeleteKey(string key)
    {
        log.DebugFormat("DeleteKey({0})", key);
        PlayerPrefs.DeleteKey(key);
    }

    /// <summary>
    /// Clears every PlayerPrefs key, including keys written by code outside this class.
    /// </summary>
    public void DeleteAll()
    {
        log.Debug("DeleteAll() called");
        PlayerPrefs.DeleteAll();
    }
    #endregion


}
