using System;
using System.Collections.Generic;
using System.IO;
using BepInEx;
using UnityEngine;
using Xunit;

// All tests share one game run and its clock, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AutoCloseDoors.Tests
{
    /// <summary>
    /// One game run, as the host makes it: the user's settings file is there before the plugin
    /// loads, then the scene wakes with its prefab list.
    /// </summary>
    internal static class Game
    {
        internal static readonly string SettingsFile;
        internal static readonly string FileAfterStart;
        internal static readonly string FileAfterScene;
        internal static readonly Humanoid Player;

        static Game()
        {
            Paths.ConfigPath = Path.Combine(Path.GetTempPath(), "AutoCloseDoors.Tests", Guid.NewGuid().ToString("N"));
            SettingsFile = Path.Combine(Paths.ConfigPath, "AutoCloseDoors.cfg");
            Directory.CreateDirectory(Paths.ConfigPath);
            File.WriteAllText(SettingsFile, "[General]\nCloseDelay = 8\n\n[wood_door]\nCloseDelay = 2\n");

            new GameObject("BepInEx_Manager").AddComponent<Plugin>();
            FileAfterStart = File.ReadAllText(SettingsFile);

            var scene = new GameObject("_NetScene");
            scene.SetActive(false);
            scene.AddComponent<ZNetScene>().m_prefabs = new List<GameObject>
            {
                Prefab("wood_door"), Prefab("iron_grate"), Prefab("custom_gate"), new GameObject("Beech1"), null,
            };
            scene.SetActive(true);
            FileAfterScene = File.ReadAllText(SettingsFile);

            Player = new GameObject("Player").AddComponent<Humanoid>();
        }

        /// <summary>A door in the world, settled and closed.</summary>
        internal static Door Spawn(string prefab, float swingSeconds = 1f)
        {
            var instance = new GameObject(prefab + "(Clone)");
            instance.AddComponent<ZNetView>();
            var door = instance.AddComponent<Door>();
            door.swingSeconds = swingSeconds;
            return door;
        }

        internal static Door Opened(string prefab, float swingSeconds = 1f)
        {
            var door = Spawn(prefab, swingSeconds);
            Assert.True(door.Interact(Player, false, false));
            return door;
        }

        internal static bool IsOpen(Door door) => door.m_nview.GetZDO().GetInt(ZDOVars.s_state, 0) != 0;

        /// <summary>Runs frames of 50 ms for that many seconds of game time.</summary>
        internal static void Run(float seconds)
        {
            var end = Time.time + seconds;
            while (Time.time < end)
                Time.Step(0.05f);
        }

        private static GameObject Prefab(string id)
        {
            var prefab = new GameObject(id);
            prefab.AddComponent<Door>();
            return prefab;
        }
    }
}
