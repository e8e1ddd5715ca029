using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one process-wide world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>A fresh device: an empty engine world, its own device folder and the plug-ins registered.</summary>
    public static class Device
    {
        public static string New()
        {
            string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Use(dir);
            return dir;
        }

        /// <summary>Starts the engine afresh on an existing device folder (a second start of the app).</summary>
        public static void Use(string dir)
        {
            Environment.SetEnvironmentVariable("GAME_DEVICE_DIR", dir);
            EngineLoop.Reset();
            PluginStandIns.RegisterAll();
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++) EngineLoop.Frame(1f / 30f);
        }

        /// <summary>Runs the player's frames until done holds (at most a minute of real time).</summary>
        public static void Until(Func<bool> done, string what)
        {
            Assert.True(Player.Game.RunUntil(done, 60f), "Timed out waiting for " + what + " in " + Application.loadedLevelName + ", showing: "
                + string.Join(" | ", Player.Game.Windows()) + " | " + string.Join(" | ", Player.Game.VisibleTexts()) + "; last error: " + EngineLoop.lastException);
        }

        /// <summary>A tap on the object at path, once it is on screen.</summary>
        public static void Click(string path)
        {
            Shown(path);
            Player.Game.Click(path);
        }

        /// <summary>Typing into the input at path, once it is on screen.</summary>
        public static void Type(string path, string text)
        {
            Shown(path);
            Player.Game.Type(path, text);
        }

        // Until the object is there and no panel slides, and a frame more: it is drawn (its scripts started) at the end of the frame that shows it.
        static void Shown(string path)
        {
            Until(() => GameObject.Find(path) != null && !Player.Game.Moving(), path);
            Player.Game.Step();
        }
    }
}
