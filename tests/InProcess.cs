using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using DXApp.Player;
using Seldalia.AppCommon.SceneLoad;
using Seldalia.DXApp.System;
using Steamworks;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace DXApp.Tests
{
    /// <summary>
    /// Runs the engine on the test's thread with the player's managers and scenes, for tests that
    /// call the app's parts directly. The app's static state lives on between these tests.
    /// </summary>
    public static class InProcess
    {
        public static StringWriter Boot(bool paid = true)
        {
            SteamApps.IsSubscribedForTest = paid;
            var log = new StringWriter();
            EngineHost.Log = log;
            EngineHost.Boot(RuntimePlatform.WindowsPlayer);
            SceneBuilders.BuildManagers();
            SceneBuilders.RegisterScenes();
            return log;
        }

        /// <summary>
        /// Starts the app (paid) as it starts: InitScene, then the top scene.
        /// </summary>
        public static void StartAtTop()
        {
            Boot();
            EngineHost.Start((int)DXAppConstant.SceneId.InitScene);
            Pump(1.5f);
        }

        /// <summary>
        /// Loads a scene as the app moves between them, and lets it start.
        /// </summary>
        public static void Load(DXAppConstant.SceneId scene, float seconds)
        {
            SceneLoadManager.Instance.LoadScene((int)scene);
            Pump(seconds);
        }

        /// <summary>
        /// Presses and releases an input from the gamepad.
        /// </summary>
        public static void Press(string binding, float x, float y)
        {
            EngineHost.Press(binding, Gamepad.current, new Vector2(x, y));
            EngineHost.Release(binding, Gamepad.current);
        }

        public static void Pump(float seconds)
        {
            var clock = Stopwatch.StartNew();
            while (clock.Elapsed.TotalSeconds < seconds)
            {
                EngineHost.RunFrame();
                Thread.Sleep(10);
            }
        }

        public static T Wait<T>(Task<T> task)
        {
            Wait((Task)task);
            return task.Result;
        }

        public static void Wait(Task task)
        {
            var clock = Stopwatch.StartNew();
            while (!task.IsCompleted)
            {
                Assert.True(clock.Elapsed.TotalSeconds < 10, "the task did not end");
                EngineHost.RunFrame();
                Thread.Sleep(5);
            }
            task.GetAwaiter().GetResult();
        }

        public static string Sprite(string objectName)
        {
            var sprite = EngineHost.Find(objectName).GetComponent<UnityEngine.UI.Image>().sprite;
            return sprite == null ? null : sprite.name;
        }
    }
}
