using System;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// Small helpers shared by the scripts: time formatting, the encoding of stored credentials and a
/// millisecond clock for timing web requests.
/// </summary>
public static class RenraVelUnityUtils {
    /// <summary>
    /// Formats seconds as h:mm:ss, e.g. 3725.4 gives "1:02:05".
    /// </summary>
    public static string FormatFloatTime(float seconds) {
        return FormatFloatTime(seconds, true, true);
    }

    /// <summary>
    /// Formats seconds as h:mm:ss; without hours as m:ss, where the minutes may pass 59 (3725.4
    /// gives "62:05"); without minutes as seconds with tenths (7.46 gives "7.5").
    /// </summary>
    public static string FormatFloatTime(float seconds, bool showHours, bool showMinutes) {
        if (!showMinutes) {
            return seconds.ToString("0.0", CultureInfo.InvariantCulture);
        }
        int wholeSeconds = Mathf.FloorToInt(seconds);
        if (!showHours) {
            return string.Format("{0}:{1:00}", wholeSeconds / 60, wholeSeconds % 60);
        }
        return string.Format("{0}:{1:00}:{2:00}", wholeSeconds / 3600, (wholeSeconds / 60) % 60, wholeSeconds % 60);
    }

    /// <summary>
    /// Turns a text into a form that the preferences store safely (any character, also line
    /// breaks and separators): Base64 of its UTF-8 bytes. Decrypt gives the text back.
    /// </summary>
    public static string Encrypt(string text) {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
    }

    /// <summary>
    /// Reverses Encrypt; an empty string stays empty.
    /// </summary>
    public static string Decrypt(string encoded) {
        return Encoding.UTF8.GetString(Convert.FromBase64String(encoded));
    }

    /// <summary>
    /// The wall-clock time in milliseconds, for measuring how long a web request took.
    /// </summary>
    public static double GetCurrentMS() {
        return DateTime.UtcNow.Ticks / (double)TimeSpan.TicksPerMillisecond;
    }
}
