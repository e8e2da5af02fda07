/*
 * These tests check automatic closing through the one shared Game run. Each test spawns doors,
 * opens them with Interact, moves the shared clock on with Game.Run and reads each door's state
 * from its ZDO. Times are counted from when a door was opened, against the 8 s General delay and
 * wood_door's own 2 s. A test that switches a setting off switches it back on before it ends,
 * because later tests see the same config.
 */
using UnityEngine;
using Xunit;

namespace AutoCloseDoors.Tests
{
    // General.CloseDelay is 8 s in this run; iron_grate takes it, wood_door has 2 s of its own.
    public class AutoCloseTests
    {
        [Fact]
        public void OpenedDoorClosesAfterTheDelay()
        {
            var door = Game.Opened("iron_grate");
            // After 7.9 s the door is still under the 8 s delay. The further 0.2 s takes it to 8.1
            // s, past the delay.
            Game.Run(7.9f);
            Assert.True(Game.IsOpen(door));
            Game.Run(0.2f);
            Assert.False(Game.IsOpen(door));
        }

        [Fact]
        public void ClosingByHandDropsTheTimerAndOpeningAgainRestartsIt()
        {
            var closedByHand = Game.Opened("iron_grate");
            var reopened = Game.Opened("iron_grate");
            Game.Run(1.5f);
            Assert.True(closedByHand.Interact(Game.Player, false, false));
            // Another player's use reaches a door as the RPC alone, so this client keeps its timer.
            reopened.m_nview.InvokeRPC("UseDoor", true);
            Game.Run(3.5f);
            // At 5.0 s, closedByHand is opened by the RPC alone, which starts no timer on this
            // client. Reopened is opened by Interact, so its due time moves from 8.0 s to 13.0 s.
            closedByHand.m_nview.InvokeRPC("UseDoor", true);
            Assert.True(reopened.Interact(Game.Player, false, false));

            // At 8.1 s both doors are open: closedByHand lost its timer when it was closed by
            // hand, and reopened's first due time was replaced. By 13.1 s reopened has closed.
            Game.Run(3.1f);
            Assert.True(Game.IsOpen(closedByHand));
            Assert.True(Game.IsOpen(reopened));
            Game.Run(5f);
            Assert.False(Game.IsOpen(reopened));
        }

        [Fact]
        public void NoTimerForDoorsHeldOpenLockedNeverClosedOrSwitchedOff()
        {
            var heldOpen = Game.Spawn("iron_grate");
            var locked = Game.Spawn("iron_grate");
            locked.m_keyItem = new GameObject("key").AddComponent<ItemDrop>();
            var neverClosed = Game.Spawn("iron_grate");
            neverClosed.m_canNotBeClosed = true;
            Assert.True(heldOpen.Interact(Game.Player, false, true));
            Assert.True(locked.Interact(Game.Player, false, false));
            Assert.True(neverClosed.Interact(Game.Player, false, false));

            // Switched off only at the moment of opening.
            DoorRules.For("custom_gate").Enabled.Value = false;
            var doorOff = Game.Opened("custom_gate");
            DoorRules.For("custom_gate").Enabled.Value = true;
            Plugin.Enabled.Value = false;
            var pluginOff = Game.Opened("iron_grate");
            Plugin.Enabled.Value = true;

            // The 8.5 s run passes the 8 s delay of every door here, so each door still open had
            // no timer.
            Game.Run(8.5f);
            Assert.All(new[] { heldOpen, locked, neverClosed, doorOff, pluginOff }, door => Assert.True(Game.IsOpen(door)));
        }

        [Fact]
        public void TimerLeavesADoorClosedElsewhereUnloadedOrSwitchedOffAlone()
        {
            var closedElsewhere = Game.Opened("iron_grate");
            Game.Run(1.5f);
            closedElsewhere.m_nview.InvokeRPC("UseDoor", true);
            var unloaded = Game.Opened("iron_grate");
            var state = unloaded.m_nview.GetZDO();
            Object.Destroy(unloaded.gameObject);
            var door = Game.Opened("iron_grate");

            // Door was opened at 1.5 s, so it is due at 9.5 s. The plugin is off from 9.0 s to
            // 10.0 s, which spans that moment. ClosedElsewhere's due time of 8.0 s falls inside
            // this first run.
            Game.Run(7.5f);
            Plugin.Enabled.Value = false;
            Game.Run(1f);
            Plugin.Enabled.Value = true;

            Assert.False(Game.IsOpen(closedElsewhere));
            Assert.NotEqual(0, state.GetInt(ZDOVars.s_state, 0));
            Assert.True(Game.IsOpen(door));
        }

        [Fact]
        public void SwingingDoorIsTriedAgainUntilItSettlesOrTwoSecondsPass()
        {
            var settles = Game.Opened("wood_door", swingSeconds: 2.6f);
            var neverSettles = Game.Opened("wood_door", swingSeconds: 5f);
            // Settles is due at 2.0 s but swings until 2.6 s, so it is open at 2.4 s and closed by
            // 3.0 s. NeverSettles is still swinging at its 2.0 s due time and is expected to be
            // open at 7.0 s.
            Game.Run(2.4f);
            Assert.True(Game.IsOpen(settles));
            Game.Run(0.6f);
            Assert.False(Game.IsOpen(settles));
            Game.Run(4f);
            Assert.True(Game.IsOpen(neverSettles));
        }
    }
}
