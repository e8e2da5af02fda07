using System.Reflection;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;

namespace AutoCloseDoors
{
    /// <summary>
    /// The start. BepInEx creates one per game run; it binds the shared settings and applies the
    /// patches that see doors being opened, closed and hovered.
    /// </summary>
    [BepInPlugin(Guid, "Auto Close Doors", "1.0.0")]
    public sealed class Plugin : BaseUnityPlugin
    {
        public const string Guid = "AutoCloseDoors";

        // Static, since the patches and the door rules have no reference to the plugin object.
        internal static Plugin Instance { get; private set; }
        internal static ManualLogSource Log { get; private set; }
        internal static ConfigFile ConfigFile { get; private set; }
        internal static ConfigEntry<bool> Enabled { get; private set; }
        internal static ConfigEntry<float> CloseDelay { get; private set; }
        internal static ConfigEntry<string> HoldOpenHint { get; private set; }

        private void Awake()
        {
            Instance = this;
            Log = Logger;
            ConfigFile = Config;

            Enabled = Config.Bind("General", "Enabled", true, "Close doors automatically after you open them.");
            CloseDelay = Config.Bind(
                "General",
                "CloseDelay",
                5f,
                new ConfigDescription(
                    "Seconds before an opened door closes itself, for doors whose own CloseDelay is 0.",
                    new AcceptableValueRange<float>(0.1f, 60f)));
            HoldOpenHint = Config.Bind(
                "General",
                "HoldOpenHint",
                "Hold open",
                "Hint on a closed door: opened with the alt key held, it stays open. Empty shows no hint.");

            new Harmony(Guid).PatchAll(Assembly.GetExecutingAssembly());
            Log.LogInfo($"Doors close {CloseDelay.Value:0.##} s after they are opened. Settings: {Config.ConfigFilePath}");
        }
    }
}
