// The host's commands: wait, frames, key, hold, click, type, slider, tap, screen, find, playsession,
// endplaysession, quit.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Reads one command per text line, drives the engine through EngineDriver and writes what it
    /// reports to the given writer.
    /// </summary>
    public class Commands
    {
        /// <summary>
        /// Receives the screen dumps, find results and error messages; it is flushed after every
        /// command.
        /// </summary>
        private readonly TextWriter output;

        public Commands(TextWriter output) { this.output = output; }

        /// <summary>
        /// Reads until the input ends or a quit command arrives, and returns 0 in both cases. Blank
        /// lines and lines whose first non-space character is # are skipped.
        /// </summary>
        public int Run(TextReader input)
        {
            string line;
            while ((line = input.ReadLine()) != null) {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (!Execute(line)) return 0;
            }
            return 0;
        }

        /// Runs one command; false on quit.
        public bool Execute(string line)
        {
            // Splits at the first space only, so for "click Start game #1" the command is "click"
            // and the argument is "Start game #1".
            int space = line.IndexOf(' ');
            string cmd = space < 0 ? line : line.Substring(0, space);
            string arg = space < 0 ? "" : line.Substring(space + 1).Trim();
            try {
                switch (cmd) {
                    case "wait":
                        // Numbers are parsed with the invariant culture, so "0.5" means half a
                        // second whatever the machine's locale.
                        EngineDriver.RunSeconds(float.Parse(arg, CultureInfo.InvariantCulture));
                        break;
                    case "frames":
                        EngineDriver.RunFrames(int.Parse(arg, CultureInfo.InvariantCulture));
                        break;
                    case "key":
                        PressKey(arg);
                        EngineDriver.RunFrames(2);
                        break;
                    case "hold": {
                        // The last space separates the key from the duration: "LeftArrow 1.5"
                        // holds LeftArrow for 1.5 seconds. With no space, cut is -1 and Substring
                        // throws ArgumentOutOfRangeException, which the ArgumentException handler
                        // below reports.
                        int cut = arg.LastIndexOf(' ');
                        float seconds = float.Parse(arg.Substring(cut + 1), CultureInfo.InvariantCulture);
                        EngineDriver.HoldKey(ParseKey(arg.Substring(0, cut)), seconds);
                        // Runs 0.04 seconds past the hold, for example 1.54 seconds for a 1.5
                        // second hold, so the hold is over before the next line is read.
                        EngineDriver.RunSeconds(seconds + 0.04f);
                        break;
                    }
                    case "click": {
                        int n = Nth(ref arg);
                        EngineDriver.Click(arg, n);
                        EngineDriver.RunFrames(2);
                        // A click still pending after the two frames matched no control, and only
                        // a message is written.
                        if (GUIRecorder.HasPendingClick) output.WriteLine("nothing showing \"" + arg + "\" was clicked");
                        break;
                    }
                    case "type": {
                        int n = Nth(ref arg);
                        EngineDriver.Type(arg, n);
                        EngineDriver.RunFrames(2);
                        break;
                    }
                    case "slider": {
                        // The argument is "index value": "0 0.75" sets slider 0 to 0.75. Without a
                        // space, the negative cut makes Substring throw an ArgumentException.
                        int cut = arg.IndexOf(' ');
                        EngineDriver.SetSlider(int.Parse(arg.Substring(0, cut), CultureInfo.InvariantCulture),
                            float.Parse(arg.Substring(cut + 1), CultureInfo.InvariantCulture));
                        EngineDriver.RunFrames(2);
                        break;
                    }
                    case "tap": {
                        string[] xy = arg.Split(' ');
                        Input.QueueTap(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
                        EngineDriver.RunFrames(3);
                        break;
                    }
                    case "screen":
                        // Writes a header such as "--- screen (Menu, t=3.20)", with the game time
                        // to two decimals.
                        output.WriteLine("--- screen (" + Application.loadedLevelName + ", t=" + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + ")");
                        output.WriteLine(EngineDriver.Screen());
                        output.WriteLine("---");
                        break;
                    case "find": {
                        GameObject go = GameObject.Find(arg);
                        output.WriteLine(go == null
                            ? "find " + arg + ": not found"
                            : string.Format(CultureInfo.InvariantCulture, "find {0}: position {1} rotation {2} active {3}",
                                arg, go.transform.position, go.transform.eulerAngles, go.active));
                        break;
                    }
                    case "playsession": {
                        int index = int.Parse(arg, CultureInfo.InvariantCulture);
                        // An out-of-range index throws here, and the handler below writes the
                        // message instead of starting a session.
                        if (index < 0 || index >= PlaySessionManager.Instance.playSessionGameGroups.Length)
                            throw new ArgumentException("unknown play session: " + arg);
                        PlaySessionManager.Instance.StartPlaySession(index, GameManager.Instance.CurrentGameGroup);
                        EngineDriver.RunFrames(2);
                        break;
                    }
                    case "endplaysession":
                        PlaySessionManager.Instance.EndCurrentPlaySession();
                        EngineDriver.RunFrames(2);
                        break;
                    case "quit":
                        return false;
                    default:
                        output.WriteLine("unknown command: " + cmd);
                        break;
                }
            } catch (FormatException) {
                output.WriteLine("bad arguments: " + line);
            } catch (ArgumentException e) {
                output.WriteLine(e.Message);
            }
            output.Flush();
            return true;
        }

        /// Cuts a closing " #N" (the Nth control showing the text, or the Nth text field, from 0) and the
        /// quotes around a text that keep its spaces (`click " " #2`); -1 without a number.
        private static int Nth(ref string arg)
        {
            // For `click " " #2`, cut finds " #", "2" parses and n is 2, leaving `" "`, whose
            // quotes are then removed to give one space. NumberStyles.None accepts digits only, so
            // "# 2" or "#-1" gives -1 and the text stays in arg.
            int n, cut = arg.LastIndexOf(" #");
            if (cut < 0 || !int.TryParse(arg.Substring(cut + 2), NumberStyles.None, CultureInfo.InvariantCulture, out n)) n = -1;
            else arg = arg.Substring(0, cut);
            // The quotes are stripped after the number is cut, so the closing quote is then the
            // last character.
            if (arg.Length >= 2 && arg[0] == '"' && arg[arg.Length - 1] == '"') arg = arg.Substring(1, arg.Length - 2);
            return n;
        }

        private static void PressKey(string spec)
        {
            // "ctrl+shift+s" gives modifiers LeftControl and LeftShift with the key S. A single
            // name such as "a" gives an empty modifier array.
            string[] parts = spec.Split('+');
            var modifiers = new KeyCode[parts.Length - 1];
            for (int i = 0; i < parts.Length - 1; i++) modifiers[i] = ParseKey(parts[i]);
            EngineDriver.PressKey(ParseKey(parts[parts.Length - 1]), modifiers);
        }

        /// A KeyCode name (LeftArrow, Return), a digit, or a Unity key name ("ctrl", "space", "a").
        private static KeyCode ParseKey(string name)
        {
            // Aliases are matched first and case-insensitively, so "Ctrl" and "CTRL" both give
            // LeftControl.
            switch (name.ToLowerInvariant()) {
                case "ctrl": return KeyCode.LeftControl;
                case "shift": return KeyCode.LeftShift;
                case "alt": return KeyCode.LeftAlt;
            }
            // Digits are handled before Enum.TryParse, which would otherwise read "3" as the
            // numeric KeyCode value 3. Here "3" gives Alpha0 + 3, which is Alpha3.
            if (name.Length == 1 && char.IsDigit(name[0])) return KeyCode.Alpha0 + (name[0] - '0');
            KeyCode k;
            // Matches enum names case-insensitively, so "return" gives KeyCode.Return. Names that
            // do not match fall through to Input.KeyFromName.
            if (Enum.TryParse(name, true, out k)) return k;
            return Input.KeyFromName(name);
        }
    }
}
