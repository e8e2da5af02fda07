/*
 * Closes each opened door again after a delay, keeping at most one running coroutine per door in a
 * shared dictionary. Arm cancels any earlier timer for the door and starts a new one on the
 * plugin's MonoBehaviour, and Cancel stops and forgets it. The coroutine waits out the delay and
 * checks that the door still exists, the plugin is enabled and the door is still open. It then
 * polls CanInteract every 0.25 s for up to 2 s before sending the UseDoor RPC.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AutoCloseDoors
{
    internal static class DoorCloser
    {
        private const float RetryInterval = 0.25f;

        // Never wait forever on a door that will not settle. A couple of seconds is more than a
        // door ever needs, so after that we give up and leave it open.
        private const float RetryBudget = 2f;

        /// <summary>
        /// Keyed by the Door component. An entry leaves through Cancel or through the coroutine's
        /// own finally block.
        /// </summary>
        private static readonly Dictionary<Door, Coroutine> pending = new Dictionary<Door, Coroutine>();

        public static void Arm(Door door, float delay)
        {
            // Opening the door again restarts its timer instead of running a second coroutine
            // beside the first.
            Cancel(door);

            var name = Utils.GetPrefabName(door.gameObject);
            // StartCoroutine runs the body up to its first yield before returning. Because that
            // first step is always the delay wait, the finally block cannot remove the entry
            // before this assignment stores it.
            pending[door] = Plugin.Instance.StartCoroutine(CloseAfterDelay(door, delay, name));
            Plugin.Log.LogDebug(
                $"{name} at {door.transform.position}: armed, closes in {delay:0.##} s");
        }

        public static void Cancel(Door door)
        {
            if (!pending.TryGetValue(door, out var running))
                return;

            if (running != null)
                Plugin.Instance.StopCoroutine(running);

            pending.Remove(door);
            Plugin.Log.LogDebug(
                $"{Utils.GetPrefabName(door.gameObject)} at {door.transform.position}: timer cancelled, closed by hand");
        }

        private static IEnumerator CloseAfterDelay(Door door, float delay, string prefabName)
        {
            try
            {
                yield return new WaitForSeconds(delay);

                // A destroyed Unity object compares equal to null, so this also catches doors
                // whose object was destroyed during the wait.
                if (door == null || door.m_nview == null || !door.m_nview.IsValid())
                {
                    Plugin.Log.LogDebug($"{prefabName}: door unloaded before its timer ran out, nothing to do");
                    yield break;
                }

                // Turning the plugin off does not stop timers that are already running; they
                // simply do nothing when they fire.
                if (!Plugin.Enabled.Value)
                    yield break;

                // A state of 0 is a closed door, for example one someone closed by hand during the
                // wait.
                if (door.m_nview.GetZDO().GetInt(ZDOVars.s_state, 0) == 0)
                {
                    Plugin.Log.LogDebug($"{prefabName} at {door.transform.position}: already closed");
                    yield break;
                }

                // For example, with an interval of 0.25 the counter reaches exactly 2 after eight
                // waits. The next failed CanInteract check then gives up.
                var waited = 0f;
                while (!door.CanInteract())
                {
                    if (waited >= RetryBudget)
                    {
                        Plugin.Log.LogDebug(
                            $"{prefabName} at {door.transform.position}: gave up, still mid-animation after {RetryBudget} s");
                        yield break;
                    }

                    waited += RetryInterval;
                    yield return new WaitForSeconds(RetryInterval);

                    // The door may have been unloaded while it swung, so it is checked again.
                    if (door == null || door.m_nview == null || !door.m_nview.IsValid())
                    {
                        Plugin.Log.LogDebug($"{prefabName}: door unloaded while it swung, nothing to do");
                        yield break;
                    }
                }

                var wasOwner = door.m_nview.IsOwner();
                // IsOwner is read just before this call, for the log line only.
                door.m_nview.InvokeRPC("UseDoor", false);
                Plugin.Log.LogDebug(
                    $"{prefabName} at {door.transform.position}: closed (owner: {wasOwner})");
            }
            finally
            {
                // Runs when the coroutine ends, whether it closed the door or left early through a
                // yield break.
                pending.Remove(door);
            }
        }
    }
}
