/*
 * Checks the hover text of a spawned iron_grate door. A closed door shows its name, an Open line
 * and a Hold open line, and the key combination in that line follows the input device and the
 * gamepad mode. The hint is missing for locked, unclosable, open, warded and unloaded doors, for a
 * door interacted with after 1.1 seconds of game time, and when the plugin, the door's rule or the
 * hint text is turned off. ZInput flags and config values are shared static state, so each test
 * puts them back.
 */
using UnityEngine;
using Xunit;

namespace AutoCloseDoors.Tests
{
    public class HoverHintTests
    {
        [Fact]
        public void ClosedDoorShowsTheHintWithTheKeysOfTheDeviceInUse()
        {
            var door = Game.Spawn("iron_grate");
            // The regex is anchored at both ends, so the text must hold exactly these three lines,
            // with Left Shift + E as the keyboard combination.
            Assert.Matches(@"^Door\n.*\] Open\n\[<color=yellow><b>Left Shift \+ E</b></color>\] Hold open$", door.GetHoverText());

            ZInput.gamepadActive = true;
            var classic = door.GetHoverText();
            ZInput.nonClassicFunctionality = true;
            var nonClassic = door.GetHoverText();
            // Both flags are reset before the asserts run, so a failing assert cannot leave
            // gamepad mode on for other tests.
            ZInput.nonClassicFunctionality = ZInput.gamepadActive = false;
            Assert.EndsWith("\n[<color=yellow><b>LB + A</b></color>] Hold open", classic);
            Assert.EndsWith("\n[<color=yellow><b>LT + A</b></color>] Hold open", nonClassic);
        }

        [Fact]
        public void NoHintWhereTheDoorCannotBeHeldOpenOrTheHintIsOff()
        {
            var locked = Game.Spawn("iron_grate");
            locked.m_keyItem = new GameObject("key").AddComponent<ItemDrop>();
            var neverClosed = Game.Spawn("iron_grate");
            neverClosed.m_canNotBeClosed = true;
            var open = Game.Opened("iron_grate");
            var swinging = Game.Opened("iron_grate");
            Game.Run(1.1f);
            swinging.Interact(Game.Player, false, false);
            var warded = Game.Spawn("iron_grate");
            warded.transform.position = new Vector3(100f, 0f, 0f);
            var ward = new GameObject("ward").AddComponent<PrivateArea>();
            ward.transform.position = warded.transform.position;
            var unloaded = Game.Spawn("iron_grate");
            // Destroying the net view gives a door with no networked state.
            Object.Destroy(unloaded.m_nview);

            var texts = new[]
            {
                open.GetHoverText(), locked.GetHoverText(), neverClosed.GetHoverText(),
                swinging.GetHoverText(), warded.GetHoverText(), unloaded.GetHoverText(), Hover(Plugin.Enabled, false),
                Hover(DoorRules.For("iron_grate").Enabled, false), Hover(Plugin.HoldOpenHint, ""),
            };
            // The ward is removed only after every text has been read, so it was present for the
            // warded door's text.
            Object.Destroy(ward);

            // Only the keyboard modifier is checked, so these texts may still contain the Open
            // line.
            Assert.All(texts, text => Assert.DoesNotContain("Left Shift", text));
        }

        // A closed, settled door's text with one setting changed for the moment.
        private static string Hover<T>(BepInEx.Configuration.ConfigEntry<T> setting, T value)
        {
            // Sets the value, spawns a fresh closed door, reads its text, then puts the old value
            // back.
            var was = setting.Value;
            setting.Value = value;
            var text = Game.Spawn("iron_grate").GetHoverText();
            setting.Value = was;
            return text;
        }
    }
}
