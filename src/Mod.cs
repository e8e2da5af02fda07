/*
 * Loads the settings once at mod startup from the user data folder into a static Config that the
 * door patch reads every frame, then logs the active state and the file path.
 */
using System.IO;
using MelonLoader;
using MelonLoader.Utils;

namespace AutoCloseDoors
{
    public sealed class Mod : MelonMod
    {
        /// <summary>
        /// Defaults stand until OnInitializeMelon replaces them.
        /// </summary>
        internal static Settings Config { get; private set; } = new Settings();

        public override void OnInitializeMelon()
        {
            var configPath = Path.Combine(MelonEnvironment.UserDataDirectory, "AutoCloseDoors.cfg");
            Config = Settings.Load(configPath, message => MelonLogger.Warning(message));
            LoggerInstance.Msg(Config.Enabled
                ? $"Doors left open for {Config.CloseDelaySeconds} seconds will close. Multiplayer: run on the host."
                : "Automatic door closing is disabled.");
            LoggerInstance.Msg("Configuration (restart the game after editing): " + configPath);
        }
    }
}
