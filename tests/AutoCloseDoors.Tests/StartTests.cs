/*
 * Checks the settings file the plugin writes. After start it holds General plus any sections
 * already in the file. After scene load it holds one section per door prefab, and a door first
 * seen later gets its section on its first hover. Values the user wrote beforehand are in force.
 */
using System.IO;
using Xunit;

namespace AutoCloseDoors.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartWritesGeneralAndKeepsTheSectionsNotBoundYet()
        {
            Assert.Matches(@"\[General\][^\[]*CloseDelay = 8\n[^\[]*Enabled = true\n[^\[]*HoldOpenHint = Hold open\n", Game.FileAfterStart);
            // wood_door still reads 2 in the file after start, before any door binds it.
            Assert.Matches(@"\[wood_door\]\s*CloseDelay = 2\n", Game.FileAfterStart);
        }

        [Fact]
        public void SceneLoadWritesASectionPerDoorAndALaterDoorGetsOneWhenFirstSeen()
        {
            // iron_grate's own delay of 0 sits beside General's 8, and the last test shows it
            // yields an effective delay of 8.
            Assert.Matches(@"\[iron_grate\]\s*## Seconds before Iron gate \(iron_grate\) closes itself[^\[]*CloseDelay = 0\n[^\[]*Enabled = true\n", Game.FileAfterScene);
            // A door without a display name is described by its prefab name alone.
            Assert.Matches(@"\[custom_gate\]\s*## Seconds before custom_gate closes itself", Game.FileAfterScene);
            Assert.Matches(@"\[wood_door\]\s*## Seconds before Wood door[^\[]*CloseDelay = 2\n", Game.FileAfterScene);
            Assert.DoesNotContain("Beech1", Game.FileAfterScene);

            Assert.DoesNotContain("[late_door]", Game.FileAfterScene);
            Game.Spawn("late_door").GetHoverText();
            // Read from disk because the scene snapshot predates this spawn.
            Assert.Contains("[late_door]", File.ReadAllText(Game.SettingsFile));
        }

        [Fact]
        public void DelaysTheUserWroteBeforeTheRunAreInForce()
        {
            Assert.Equal(2f, DoorRules.For("wood_door").EffectiveDelay);
            Assert.Equal(8f, DoorRules.For("iron_grate").EffectiveDelay);
        }
    }
}
