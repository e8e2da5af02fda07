using System;
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;

namespace AutoCloseDoors.Patches
{
    /// <summary>
    /// Runs once the scene's prefab list is loaded. Every door prefab gets its config section here,
    /// so they show up in the file before any of them is opened.
    /// </summary>
    [HarmonyPatch(typeof(ZNetScene), nameof(ZNetScene.Awake))]
    internal static class ZNetScene_Awake_Patch
    {
        /// <summary>
        /// A SortedSet removes duplicate prefab names and gives the config file a stable order.
        /// </summary>
        private static void Postfix(ZNetScene __instance)
        {
            var names = new SortedSet<string>(StringComparer.Ordinal);

            foreach (var prefab in __instance.m_prefabs)
            {
                // Only prefabs with a Door component get a section; null entries in the list are
                // skipped.
                if (prefab == null || prefab.GetComponent<Door>() == null)
                    continue;

                names.Add(prefab.name);
            }

            DoorRules.BindAll(names);
            Plugin.Log.LogDebug($"{names.Count} door types: {string.Join(", ", names)}");
        }
    }
}
