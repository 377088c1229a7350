using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Looks up the texts of the mobile menu by key. Each LanguageFile holds one text a line as
/// "Key=Text"; empty lines and lines starting with # are skipped, and "\n" in a text is a line
/// break. The texts may carry string.Format placeholders such as {0}. The file of the default
/// language is read first, the one of the user's language over it, so a key missing there falls
/// back to the default language.
/// </summary>
public class Localizer : MonoBehaviour {

    private static readonly LoggingFacade log = new LoggingFacade(typeof(Localizer));

    private static Localizer instance = null;

    public LanguageFile[] languageFiles = new LanguageFile[0];
    public string defaultLanguageKey = "en";

    private Dictionary<string, string> texts = new Dictionary<string, string>();

    public static Localizer Instance {
        get { return instance; }
    }

    /// <summary>
    /// The name of the user's locale, e.g. "German (Germany)".
    /// </summary>
    public string UserLocaleName {
        get { return CultureInfo.CurrentUICulture.DisplayName; }
    }

    private void Awake() {
        log.TraceFormat("{0}.Awake()", gameObject.name);

        if (instance != null && instance != this) {
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);

        string userLanguageKey = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
        ReadLanguage(defaultLanguageKey);
        if (!userLanguageKey.Equals(defaultLanguageKey)) {
            ReadLanguage(userLanguageKey);
        }
    }

    /// <summary>
    /// The text for key, filled with args; an unknown key is returned as it is.
    /// </summary>
    public string GetText(string key, params object[] args) {
        string text;
        if (!texts.TryGetValue(key, out text)) {
            log.WarnFormat("No text for key {0}", key);
            return key;
        }
        if (args == null || args.Length == 0) {
            return text;
        }
        return string.Format(text, args);
    }

    private void ReadLanguage(string languageKey) {
        foreach (LanguageFile file in languageFiles) {
            if (file.languageKey.Equals(languageKey) && file.translationFile != null) {
                log.DebugFormat("Reading language {0} from {1}", languageKey, file.translationFile.name);
                foreach (string rawLine in file.translationFile.text.Split('\n')) {
                    string line = rawLine.TrimEnd('\r');
                    int separator = line.IndexOf('=');
                    if (line.Length == 0 || line.StartsWith("#") || separator < 1) {
                        continue;
                    }
                    texts[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Replace("\\n", "\n");
                }
            }
        }
    }
}
