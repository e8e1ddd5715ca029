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
    }
}
