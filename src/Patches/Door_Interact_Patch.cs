using HarmonyLib;

namespace AutoCloseDoors.Patches
{
    /// <summary>
    /// Remembers whether <see cref="Door.Interact"/> is running with the alt key held, so that
    /// opening the door during that call can tell a door held open apart from one that should
    /// close itself.
    /// </summary>
    [HarmonyPatch(typeof(Door), nameof(Door.Interact))]
    internal static class Door_Interact_Patch
    {
        /// <summary>
        /// Set only for the length of one Interact call; Door_Open_Patch reads it from inside that
        /// call.
        /// </summary>
        internal static bool AltHeld;

        private static void Prefix(bool alt)
        {
            AltHeld = alt;
        }

        /// <summary>
        /// A finalizer runs even when Interact throws, so the flag cannot stay set for a later
        /// opening.
        /// </summary>
        private static void Finalizer()
        {
            AltHeld = false;
        }
    }
}
