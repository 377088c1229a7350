// The start of the game on the engine stand-in: options, the scenes, and the command loop.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string scene = "Boot";
            string prefs = "playerprefs.txt";
            string portal = null;
            string script = null;
            int fps = 50;
            int width = 0, height = 0;
            // Options come as name–value pairs. The loop steps by two and stops when no value
            // follows, so a lone last argument is ignored. An unknown name ends the program with
            // exit code 2 before anything is set up.
            for (int i = 0; i + 1 < args.Length; i += 2) {
                switch (args[i]) {
                    case "--scene": scene = args[i + 1]; break;
                    case "--prefs": prefs = args[i + 1]; break;
                    case "--portal": portal = args[i + 1]; break;
                    case "--script": script = args[i + 1]; break;
                    case "--fps": fps = int.Parse(args[i + 1]); break;
                    case "--dpi": Screen.dpi = int.Parse(args[i + 1]); break;
                    case "--stream": Application.streamSeconds = float.Parse(args[i + 1], System.Globalization.CultureInfo.InvariantCulture); break;
                    case "--screen": {
                        // Takes WIDTHxHEIGHT, for example 800x600. Leaving width at 0 keeps the
                        // saved resolution below.
                        string[] size = args[i + 1].Split('x');
                        width = int.Parse(size[0]);
                        height = int.Parse(size[1]);
                        break;
                    }
                    default:
                        Console.Error.WriteLine("unknown option " + args[i]);
                        return 2;
                }
            }
            // The prefs path is set before the saved screen and quality settings are loaded.
            PlayerPrefs.FilePath = prefs;
            Screen.LoadSaved();
            QualitySettings.LoadSaved();
            if (width > 0) Screen.SetResolution(width, height, Screen.fullScreen);
            // With the default 50, each frame steps 0.02 seconds.
            Time.FrameStep = 1f / fps;
            GameServer.GameServerStandIn.Install();
            Scenes.Register(portal);
            // The check runs after Register, which records every scene by name.
            if (!EngineDriver.SceneNames.Contains(scene)) {
                Console.Error.WriteLine("unknown scene " + scene + "; scenes: " + string.Join(", ", EngineDriver.SceneNames));
                return 2;
            }
            EngineDriver.LoadScene(scene);
            // One frame runs before any command is read. Without --script, commands come from
            // standard input.
            EngineDriver.RunFrame();
            TextReader input = script != null ? new StreamReader(script) : Console.In;
            // Commands.Run's return value becomes the process exit code.
            return new Commands(Console.Out).Run(input);
        }
    }
}
