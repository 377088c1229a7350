using System;
using System.IO;
using UnityEngine;

/// Base of the tests: a fresh engine and a preferences file of its own for each test.
public abstract class EngineTest : IDisposable
{
    protected readonly string prefsFile = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");

    protected EngineTest()
    {
        EngineDriver.Reset(true);
        PlayerPrefs.FilePath = prefsFile;
        Debug.verbose = false;
    }

    public void Dispose()
    {
        EngineDriver.Reset(true);
        if (File.Exists(prefsFile)) File.Delete(prefsFile);
    }

    protected static T Add<T>(string name) where T : Component
    {
        return new GameObject(name).AddComponent<T>();
    }
}
