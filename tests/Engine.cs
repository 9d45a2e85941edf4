using System;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using UnityEngine;
using Xunit;

// The library keeps static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Lanreto.Tests
{
    /// <summary>
    /// Plays the engine for the tests: its main thread, where the SDK is started and frames run,
    /// and its console, which keeps every line printed since the start.
    /// </summary>
    public static class Engine
    {
        public const string Props = "userId=42\nhello=Hello\r\ninpromotions=a.png,a_banner.png;bad;b.png,b_banner.png\n"
            + "lives=5\nbroken=12x\nlives=7\nnoequals\ntwo=1=2\n=empty";

        private static StringWriter console = new StringWriter();
        private static BlockingCollection<Action> work = new BlockingCollection<Action>();
        private static GameObject loom;

        // The native stand-in reads the device's answers from the process environment.
        [DllImport("libc.so.6")]
        public static extern int setenv(string name, string value, int overwrite);

        /// <summary>Starts the SDK, once.</summary>
        public static void Start()
        {
            if (loom != null)
            {
                return;
            }
            Console.SetOut(TextWriter.Synchronized(console));
            new Thread(() =>
            {
                foreach (Action action in work.GetConsumingEnumerable())
                {
                    action();
                }
            }) { IsBackground = true }.Start();
            setenv("LANRETO_PLATFORM", ((int)DDPlatform.Win32).ToString(), 1);
            OnMain(() =>
            {
                // As the game's first Awake does.
                DDGlobal.Test();
                DDApp.initialize(101, 3, 12034, Props);
                loom = new GameObject("Loom");
                loom.AddComponent<DDLoom>();
            });
        }

        public static string Output
        {
            get { return console.ToString(); }
        }

        public static void OnMain(Action action)
        {
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try { action(); } catch (Exception e) { error = e; }
                    done.Set();
                });
                done.Wait();
            }
            if (error != null)
            {
                throw error;
            }
        }

        public static void Frame()
        {
            OnMain(() => loom.SendMessage("Update"));
        }

        /// <summary>What the action prints, native lines included.</summary>
        public static string Capture(Action action)
        {
            Start();
            int start = Output.Length;
            action();
            return Output.Substring(start);
        }

        public static void GarbageCollect()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }
    }
}
