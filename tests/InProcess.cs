using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using DXApp.Player;
using Steamworks;
using UnityEngine;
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
