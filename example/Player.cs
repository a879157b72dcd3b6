/*
 * Runs the app from a text console. It reads the start scene and platform from the arguments,
 * boots the engine host, builds the persistent managers and registers the scenes, then runs frames
 * at up to 60 per second. A background thread puts typed lines into a blocking queue, and the main
 * loop takes from that queue between frames. Taking pauses while a `wait` is pending. The loop
 * stops on `quit`, on an engine quit request, or when input has ended and the last wait has
 * passed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using Seldalia.DXApp.System;
using UnityEngine;
using UnityEngine.InputSystem;

namespace DXApp.Player
{
    /// <summary>
    /// The player: plays the engine's part for the app's scripts. It boots the managers, registers
    /// the scenes, starts from a named scene, runs frames in real time and runs typed commands.
    /// </summary>
    public static class Player
    {
        /// <summary>
        /// Time between frames in seconds.
        /// </summary>
        private const float FrameTime = 1f / 60f;

        public static int Main(string[] args)
        {
            return Run(args, Console.In, Console.Out);
        }

        /// <summary>
        /// Runs the app until `quit`, the end of the input, or Application.Quit().
        /// </summary>
        /// <param name="args">[SceneName] [--platform PC|PS4|Editor|Xbox|RuntimePlatform name]</param>
        public static int Run(string[] args, TextReader input, TextWriter output)
        {
            // Defaults are the init scene and the Windows player. Any argument other than
            // `--platform` and its value is taken as the scene name, so the last one wins. A
            // trailing `--platform` with no value also lands in the scene name.
            var sceneName = DXAppConstant.SceneId.InitScene.ToString();
            var platform = RuntimePlatform.WindowsPlayer;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--platform" && i + 1 < args.Length)
                {
                    platform = ParsePlatform(args[++i]);
                }
                else
                {
                    sceneName = args[i];
                }
            }

            // Order matters here: the log and platform are set before boot, and the managers exist
            // before any scene is built. Scenes are registered before Start looks one up. A name
            // other than the sample scene must be a SceneId member, or Enum.Parse throws.
            EngineHost.Log = output;
            EngineHost.Boot(platform);
            SceneBuilders.BuildManagers();
            SceneBuilders.RegisterScenes();
            EngineHost.Start(sceneName == SceneBuilders.SampleSceneName
                ? SceneBuilders.SampleSceneIndex
                : (int)Enum.Parse<DXAppConstant.SceneId>(sceneName));

            // Reading runs on its own thread so a blocking ReadLine never stalls frames.
            // CompleteAdding lets the loop tell an empty queue from finished input. IsBackground
            // keeps the thread from holding the process open.
            var commands = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = input.ReadLine()) != null)
                {
                    commands.Add(line);
                }
                commands.CompleteAdding();
            }) { IsBackground = true };
            reader.Start();

            // Remembers which device pressed each control, so `release` acts on the same one.
            var devices = new Dictionary<string, InputDevice>();
            var clock = Stopwatch.StartNew();
            // Clock time in seconds before which no further command is taken.
            double waitUntil = 0;
            while (!EngineHost.IsQuitRequested)
            {
                // Commands run back to back until one sets a wait. Example: `wait 1.5` read at 3.0
                // s sets waitUntil to 4.5, and later lines stay queued while frames run until 4.5.
                // A failing command, such as a bad key name or a missing word, is reported and
                // leaves waitUntil as it was.
                while (clock.Elapsed.TotalSeconds >= waitUntil && commands.TryTake(out var line))
                {
                    try
                    {
                        waitUntil = RunCommand(line, output, devices, clock.Elapsed.TotalSeconds);
                    }
                    catch (Exception exception)
                    {
                        output.WriteLine("bad command: " + exception.Message);
                    }
                    if (waitUntil < 0)
                    {
                        return 0;
                    }
                }
                // A script ending in `wait 2` still gets its two seconds of frames before the loop
                // ends.
                if (commands.IsCompleted && clock.Elapsed.TotalSeconds >= waitUntil)
                {
                    break;
                }
                EngineHost.RunFrame();
                // The sleep adds to the frame's own work, so 60 per second is an upper bound.
                Thread.Sleep(TimeSpan.FromSeconds(FrameTime));
            }
            return 0;
        }

        /// <summary>
        /// Runs one typed command; returns the time until which the next command waits, or -1 to quit.
        /// </summary>
        private static double RunCommand(string line, TextWriter output, Dictionary<string, InputDevice> devices, double now)
        {
            // A blank or space-only line is not echoed and starts no wait.
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return now;
            }
            output.WriteLine("> " + line.Trim());
            switch (words[0])
            {
                case "key":
                    EngineHost.PressKey(Enum.Parse<KeyCode>(words[1]));
                    break;
                case "pad":
                case "mouse":
                    // An optional x y pair gives the value, otherwise zero; e.g. `mouse position
                    // 10 20` presses with (10, 20).
                    InputDevice device = words[0] == "pad" ? Gamepad.current : Mouse.current;
                    devices[words[1]] = device;
                    var value = words.Length >= 4 ? new Vector2(Number(words[2]), Number(words[3])) : Vector2.zero;
                    EngineHost.Press(words[1], device, value);
                    break;
                case "release":
                    // A control never pressed through `pad` or `mouse` is released on the current
                    // gamepad.
                    EngineHost.Release(words[1], devices.TryGetValue(words[1], out var pressed) ? pressed : Gamepad.current);
                    break;
                case "click":
                    output.WriteLine(EngineHost.Click(words[1]));
                    break;
                case "hover":
                    output.WriteLine(EngineHost.Hover(words[1]));
                    break;
                case "drag":
                    output.WriteLine(EngineHost.Drag(words[1], Number(words[2])));
                    break;
                case "wait":
                    // The wait counts from now, not from the previous wait.
                    return now + Number(words[1]);
                case "show":
                    output.WriteLine(EngineHost.Describe());
                    break;
                case "quit":
                    return -1;
                default:
                    output.WriteLine("unknown command: " + words[0]);
                    break;
            }
            return now;
        }

        private static float Number(string text)
        {
            // Invariant culture makes `0.5` parse the same under any system locale.
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        private static RuntimePlatform ParsePlatform(string name)
        {
            // PC, Editor and Xbox are shorthands. Any other text must be an exact RuntimePlatform
            // member name, or Enum.Parse throws.
            switch (name)
            {
                case "PC":
                    return RuntimePlatform.WindowsPlayer;
                case "Editor":
                    return RuntimePlatform.WindowsEditor;
                case "Xbox":
                    return RuntimePlatform.GameCoreXboxSeries;
                default:
                    return Enum.Parse<RuntimePlatform>(name);
            }
        }
    }
}
