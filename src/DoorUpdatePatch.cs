/*
 * Runs after each DoorController.Update and closes any door, from the server side, once it has
 * stayed open for the configured delay.
 */
using System;
using HarmonyLib;
using Il2CppFishNet.Object;
using Il2CppScheduleOne.Doors;
using MelonLoader;

namespace AutoCloseDoors
{
    [HarmonyPatch(typeof(DoorController), nameof(DoorController.Update))]
    internal static class DoorUpdatePatch
    {
        // Safe failure: never repeatedly throw each frame on an unexpected Il2Cpp surface.
        private static bool failed;
        private static void Postfix(DoorController __instance)
        {
            if (failed || !Mod.Config.Enabled)
            {
                return;
            }
            try
            {
                // Clients never issue the close because of the IsServerInitialized check. With a 5
                // second delay, a door open 4.9 s stays open and closes on the first frame at 5 s
                // or later.
                if (__instance.IsServerInitialized && __instance.IsOpen && __instance.timeInCurrentState >= Mod.Config.CloseDelaySeconds)
                {
                    __instance.SetIsOpen_Server(false, EDoorSide.Neither, false);
                }
            }
            catch (Exception e)
            {
                // Once set, the early return above skips every later frame for all doors for the
                // rest of the session.
                failed = true;
                MelonLogger.Error("Auto Close Doors disabled after an error: " + e);
            }
        }
    }
}
