using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;
using System.Threading;
using Steamworks;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DXApp.Tests
{
    /// <summary>
    /// Runs the player with typed commands, as a person would, and returns what it printed. Each run
    /// loads the app and the engine afresh (like a new start of the app); only the Steam stand-in is
    /// shared, so that the test's own call decides whether the run is paid.
    /// </summary>
    public static class PlayerRun
    {
        private static readonly string[] Fresh = { "DXApp.Player", "DXApp", "UnityEngine" };

        /// <summary>
        /// The app's Task.Delay timers fire on thread-pool threads. Each test blocks one of them while the
        /// app runs (on Join, or running the frames in process), and the test host's message loop blocks
        /// another, so on a two-core machine (two threads at least) a timer waited 0.5 to 1 s for the pool
        /// to add a thread. Two more at least: the pool starts a thread for a timer at once.
        /// </summary>
        [ModuleInitializer]
        internal static void SpareThreadPoolThreads()
        {
            ThreadPool.GetMinThreads(out int workers, out int completionPorts);
            ThreadPool.SetMinThreads(workers + 2, completionPorts);
        }

        public static string Play(string args, bool paid, params string[] commands)
        {
            SteamApps.IsSubscribedForTest = paid;
            var context = new FreshContext();
            var player = context.LoadFromAssemblyName(new AssemblyName("DXApp.Player")).GetType("DXApp.Player.Player");
            var output = new StringWriter();
            var input = new StringReader(string.Join("\n", commands.Append("quit")));
            Exception failure = null;
            var thread = new Thread(() =>
            {
                try
                {
                    player.GetMethod("Run").Invoke(null, new object[] { args.Split(' ', StringSplitOptions.RemoveEmptyEntries), input, output });
                }
                catch (Exception exception)
                {
                    failure = exception;
                }
            });
            thread.Start();
            Assert.True(thread.Join(TimeSpan.FromSeconds(120)), "the player did not end");
            context.Unload();
            Assert.Null(failure);
            return output.ToString();
        }

        /// <summary>
        /// What each `show` printed, in order (index 0 is the first show).
        /// </summary>
        public static string[] Shows(string output)
        {
            return output.Split("> show\n").Skip(1).Select(part => part.Split("\n> ")[0]).ToArray();
        }

        private sealed class FreshContext : AssemblyLoadContext
        {
            public FreshContext() : base(isCollectible: true)
            {
            }

            protected override Assembly Load(AssemblyName name)
            {
                return Fresh.Contains(name.Name)
                    ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll"))
                    : null;
            }
        }
    }
}
