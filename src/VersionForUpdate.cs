using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// The version file of the web portal (current.txt): the first line holds the current version
/// (compared with the installed one as text, e.g. "V0.89"), the second the day it became available
/// (yyyy-MM-dd), every further line one change; an empty line separates groups of changes. An
/// empty answer or an error page gives no current version, so no update is needed.
/// </summary>
public class VersionForUpdate {

    private static readonly LoggingFacade log = new LoggingFacade(typeof(VersionForUpdate));

    private string currentVersion;
    private string installedVersion;
    private DateTime availableSince = DateTime.MinValue;
    private List<string> changes = new List<string>();

    public VersionForUpdate(string versionFileText) {
        if (string.IsNullOrEmpty(versionFileText)
            || versionFileText.StartsWith("ERROR")
            || versionFileText.ToLower().Contains("<html")) {
            log.WarnFormat("No version information in: {0}", versionFileText);
            return;
        }
        string[] lines = versionFileText.Replace("\r", string.Empty).Split('\n');
        currentVersion = lines[0].Trim();
        if (lines.Length > 1) {
            availableSince = DateTime.ParseExact(lines[1].Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture);
        }
        for (int i = 2; i < lines.Length; i++) {
            changes.Add(lines[i].Trim());
        }
        // A final line break ends the file and is no change of its own.
        if (changes.Count > 0 && changes[changes.Count - 1].Length == 0) {
            changes.RemoveAt(changes.Count - 1);
        }
    }

    /// <summary>
    /// The version this build reports (NetworkManager.mpGameComment).
    /// </summary>
    public string InstalledVersion {
        get { return installedVersion; }
        set { installedVersion = value; }
    }

    /// <summary>
    /// The version offered by the portal; null when the file held none.
    /// </summary>
    public string CurrentVersion {
        get { return currentVersion; }
    }

    public DateTime AvailableSince {
        get { return availableSince; }
    }

    public IEnumerable<string> Changes {
        get { return changes; }
    }

    /// <summary>
    /// True when the portal offers a version later than the installed one.
    /// </summary>
    public bool NeedsUpdate {
        get {
            return currentVersion != null && currentVersion.Length > 0
                && installedVersion != null && string.CompareOrdinal(currentVersion, installedVersion) > 0;
        }
    }
}
