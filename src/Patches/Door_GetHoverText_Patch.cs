using HarmonyLib;
using UnityEngine;

namespace AutoCloseDoors.Patches
{
    [HarmonyPatch(typeof(Door), nameof(Door.GetHoverText))]
    internal static class Door_GetHoverText_Patch
    {
        private static void Postfix(Door __instance, ref string __result)
        {
            // Skips doors the game shows no hover text for, and shows no hint when the hint text
            // is left empty.
            if (!Plugin.Enabled.Value || string.IsNullOrEmpty(__result) || string.IsNullOrEmpty(Plugin.HoldOpenHint.Value))
                return;

            if (__instance.m_nview == null || !__instance.m_nview.IsValid())
                return;

            // Locked doors and doors that cannot be closed never get a timer, so holding them open
            // needs no hint.
            if (__instance.m_keyItem != null || __instance.m_canNotBeClosed)
                return;

            // Only a closed door that can be used right now gets the hint.
            if (__instance.m_nview.GetZDO().GetInt(ZDOVars.s_state, 0) != 0 || !__instance.CanInteract())
                return;

            // The same check the game makes before it will let the door open at all.
            if (__instance.m_checkGuardStone && !PrivateArea.CheckAccess(__instance.transform.position, 0f))
                return;

            var rule = DoorRules.For(Utils.GetPrefabName(__instance.gameObject));
            if (!rule.Enabled.Value)
                return;

            // The keys are written as translation keys, so the hint follows the input device in use.
            var modifier = ZInput.IsNonClassicFunctionality() && ZInput.IsGamepadActive()
                ? "$KEY_AltKeys"
                : "$KEY_AltPlace";

            // Localize turns the key tokens into the bound key names, so the text is built before
            // the call.
            __result += Localization.instance.Localize(
                "\n[<color=yellow><b>" + modifier + " + $KEY_Use</b></color>] " + Plugin.HoldOpenHint.Value);
        }
    }
}
