/*
 * Starts or stops a door's close timer around the game's Door.Open. The prefix reads the door's
 * state from its ZDO into Harmony's __state before the call. The postfix then treats a non-zero
 * earlier state as a close and cancels the timer. An earlier state of 0 is an open, which arms a
 * timer unless the door has a key item, cannot be closed, was opened with alt held, or its rule is
 * off.
 */
using HarmonyLib;

namespace AutoCloseDoors.Patches
{
    [HarmonyPatch(typeof(Door), nameof(Door.Open))]
    internal static class Door_Open_Patch
    {
        // The door state read from the ZDO before opening, or this value when it could not be read.
        private const int Unknown = -2;

        private static void Prefix(Door __instance, out int __state)
        {
            __state = Unknown;

            if (__instance.m_nview != null && __instance.m_nview.IsValid())
                __state = __instance.m_nview.GetZDO().GetInt(ZDOVars.s_state, 0);
        }

        private static void Postfix(Door __instance, int __state)
        {
            // If the state could not be read, no timer is touched, not even cancelled.
            if (!Plugin.Enabled.Value || __state == Unknown)
                return;

            if (__state != 0)
            {
                DoorCloser.Cancel(__instance);
                return;
            }

            var name = Utils.GetPrefabName(__instance.gameObject);

            if (__instance.m_keyItem != null || __instance.m_canNotBeClosed)
            {
                Plugin.Log.LogDebug(
                    $"{name} at {__instance.transform.position}: skipped, the game does not close this door again");
                return;
            }

            // Door_Interact_Patch sets this for the length of an Interact call that had alt held.
            if (Door_Interact_Patch.AltHeld)
            {
                Plugin.Log.LogDebug($"{name} at {__instance.transform.position}: held open, no timer");
                return;
            }

            var rule = DoorRules.For(name);

            if (!rule.Enabled.Value)
            {
                Plugin.Log.LogDebug($"{name} at {__instance.transform.position}: auto-close is off for this door");
                return;
            }

            // For example, a door CloseDelay of 0 with General.CloseDelay of 5 gives a 5 s timer.
            DoorCloser.Arm(__instance, rule.EffectiveDelay);
        }
    }
}
