// The host's part of one game run, and no more: BepInEx loads the plugin, the game wakes its scene
// and a player opens two doors while the frames go by. Engine, loader and game are the stand-ins
// in stubs/.
using System;
using System.Collections.Generic;
using System.IO;
using AutoCloseDoors;
using BepInEx;
using UnityEngine;

// As BepInEx: the config folder under this working folder, and the plugin on an object of its own.
Paths.ConfigPath = Path.Combine(Environment.CurrentDirectory, "BepInEx", "config");
var plugin = new GameObject("BepInEx_Manager").AddComponent<Plugin>();

// As the game: the scene's prefab list holds two doors, a tree and an empty entry.
var scene = new GameObject("_NetScene");
scene.SetActive(false);
scene.AddComponent<ZNetScene>().m_prefabs = new List<GameObject> { Prefab("wood_door"), Prefab("iron_grate"), new GameObject("Beech1"), null };
scene.SetActive(true);

var player = new GameObject("Player").AddComponent<Humanoid>();
var door = Spawn("wood_door", "Wood door");
var gate = Spawn("iron_grate", "Iron gate");

Console.WriteLine($"\nHover text of the closed wood door:\n{door.GetHoverText()}\n");
Console.WriteLine("The player opens the wood door, and the iron gate with the alt key held.");
door.Interact(player, false, false);
gate.Interact(player, false, true);

while (IsOpen(door) && Time.time < 60f)
    Time.Step(0.1f);
Console.WriteLine($"{Time.time:0.0} s: the wood door is {State(door)}.");
while (Time.time < 20f)
    Time.Step(0.1f);
Console.WriteLine($"{Time.time:0.0} s: the iron gate is {State(gate)}.");

Console.WriteLine($"\nSettings file {plugin.Config.ConfigFilePath}:\n");
Console.Write(File.ReadAllText(plugin.Config.ConfigFilePath));

static GameObject Prefab(string id)
{
    var prefab = new GameObject(id);
    prefab.AddComponent<Door>();
    return prefab;
}

static Door Spawn(string id, string name)
{
    var instance = new GameObject(id + "(Clone)");
    instance.AddComponent<ZNetView>();
    var door = instance.AddComponent<Door>();
    door.m_name = name;
    return door;
}

static bool IsOpen(Door door) => door.m_nview.GetZDO().GetInt(ZDOVars.s_state, 0) != 0;

static string State(Door door) => IsOpen(door) ? "open" : "closed";
