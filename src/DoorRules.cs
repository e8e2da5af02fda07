using System;
using System.Collections.Generic;
using BepInEx.Configuration;

namespace AutoCloseDoors
{
    /// <summary>
    /// Per door settings. Each door type gets its own section in the config file, so they can be
    /// switched apart. A value of 0 in CloseDelay means: use the shared General.CloseDelay.
    /// </summary>
    internal sealed class DoorRule
    {
        public ConfigEntry<bool> Enabled;
        public ConfigEntry<float> CloseDelay;

        /// <summary>
        /// Any positive per-door value wins; 0 falls back to the shared delay, so a door set to 5
        /// closes after 5 s whatever General.CloseDelay says.
        /// </summary>
        public float EffectiveDelay => CloseDelay.Value > 0f ? CloseDelay.Value : Plugin.CloseDelay.Value;
    }

    /// <summary>
    /// Hands out one config section per door prefab. A section only appears in the file on first
    /// sight, so mods that add their own doors get sections as soon as they are seen.
    /// </summary>
    internal static class DoorRules
    {
        /// <summary>
        /// Caches one rule per prefab id, so Bind runs only once per door type and later lookups
        /// reuse the same entries.
        /// </summary>
        private static readonly Dictionary<string, DoorRule> rules =
            new Dictionary<string, DoorRule>(StringComparer.Ordinal);

        // Friendly names instead of prefab ids, for the names everyone in the game already uses.
        // Prefabs that are not listed are described by their prefab id.
        private static readonly Dictionary<string, string> displayNames = new Dictionary<string, string>(StringComparer.Ordinal)
        {
            { "wood_door", "Wood door" },
            { "wood_gate", "Wood gate" },
            { "wood_fence_gate", "Wood fence gate" },
            { "darkwood_gate", "Darkwood gate" },
            { "iron_grate", "Iron gate" },
            { "stave_gate", "Stave gate" },
            { "piece_dvergr_wood_door", "Dvergr wood door" },
            { "piece_drawbridge", "Drawbridge" },
            { "piece_drawbridge_log", "Log drawbridge" },
            { "piece_hexagonal_door", "Hexagonal gate" },
            { "flametal_gate", "Flametal gate" },
            { "ashwood_door", "Ashwood door" },
            { "piece_cloth_hanging_door", "Cloth hanging door" },
            { "piece_cloth_hanging_door_blue", "Blue cloth hanging door" },
            { "piece_cloth_hanging_door_blue2", "Blue cloth hanging door (wide)" },
        };

        public static string DisplayName(string prefabName)
        {
            return displayNames.TryGetValue(prefabName, out var name) ? name : prefabName;
        }

        public static DoorRule For(string prefabName)
        {
            if (rules.TryGetValue(prefabName, out var rule))
                return rule;

            // Name the readable name first and keep the prefab id next to it, so the description
            // matches the section, which is always named by the prefab id.
            var displayName = DisplayName(prefabName);
            // A listed prefab reads as "Wood door (wood_door)"; an unlisted one is named by its id
            // alone.
            var door = displayName == prefabName ? prefabName : $"{displayName} ({prefabName})";

            rule = new DoorRule
            {
                Enabled = Plugin.ConfigFile.Bind(
                    prefabName,
                    "Enabled",
                    true,
                    $"Close {door} automatically after you open it."),
                CloseDelay = Plugin.ConfigFile.Bind(
                    prefabName,
                    "CloseDelay",
                    0f,
                    new ConfigDescription(
                        $"Seconds before {door} closes itself. 0 uses General.CloseDelay.",
                        new AcceptableValueRange<float>(0f, 60f))),
            };

            // Cached so later calls return these entries instead of binding the section again.
            rules[prefabName] = rule;
            return rule;
        }

        /// <summary>
        /// Writes a section for each name at once. Every config entry saves the file when it is
        /// created, so doing this one by one would rewrite the file for every door.
        /// </summary>
        public static void BindAll(IEnumerable<string> prefabNames)
        {
            var file = Plugin.ConfigFile;
            var wasSaving = file.SaveOnConfigSet;
            // Saving is turned off only for the loop and restored in finally, so an exception
            // while binding leaves the file's save setting as it was.
            file.SaveOnConfigSet = false;
            var before = rules.Count;

            try
            {
                foreach (var name in prefabNames)
                    For(name);
            }
            finally
            {
                file.SaveOnConfigSet = wasSaving;
            }

            // One save at the end, and only when new sections were created and the file was saving
            // before.
            if (wasSaving && rules.Count > before)
                file.Save();
        }
    }
}
