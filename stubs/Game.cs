// Stand-in for the game's own classes: the doors, their networked state, wards, input and
// localization, with the members that the plugin calls and only as much of the game as they need.
// Fields without the game's m_ prefix are the stand-in's own, for the host to set.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using UnityEngine;

public class Humanoid : MonoBehaviour
{
}

public class ItemDrop : MonoBehaviour
{
}

public static class Utils
{
    /// <summary>An instance's name without the "(Clone)" that the engine appends to it.</summary>
    public static string GetPrefabName(GameObject gameObject)
    {
        var name = gameObject.name;
        var clone = name.IndexOf("(Clone)", StringComparison.Ordinal);
        return clone < 0 ? name : name.Substring(0, clone);
    }
}

public static class ZDOVars
{
    public static readonly int s_state = "state".GetHashCode();
}

/// <summary>An object's networked data.</summary>
public class ZDO
{
    private readonly Dictionary<int, int> ints = new Dictionary<int, int>();

    public int GetInt(int hash, int defaultValue = 0) => ints.TryGetValue(hash, out var value) ? value : defaultValue;

    public void Set(int hash, int value)
    {
        ints[hash] = value;
    }
}

/// <summary>Joins an object to its ZDO and its RPCs. Alone in a world, this machine owns every object.</summary>
public class ZNetView : MonoBehaviour
{
    private readonly Dictionary<string, Action<object[]>> rpcs = new Dictionary<string, Action<object[]>>();
    private ZDO zdo;

    private void Awake()
    {
        zdo = new ZDO();
    }

    public bool IsValid() => this != null && zdo != null;

    public ZDO GetZDO() => zdo;

    public bool IsOwner() => IsValid();

    public void InvokeRPC(string method, params object[] parameters)
    {
        if (IsValid() && rpcs.TryGetValue(method, out var handler))
            handler(parameters);
    }

    internal void Register(string method, Action<object[]> handler)
    {
        rpcs[method] = handler;
    }
}

public class ZNetScene : MonoBehaviour
{
    public List<GameObject> m_prefabs = new List<GameObject>();

    // The game registers its prefabs here; the plugin only hooks the moment the list is loaded.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Awake()
    {
    }
}

public static class ZInput
{
    public static bool nonClassicFunctionality;
    public static bool gamepadActive;

    public static bool IsNonClassicFunctionality() => nonClassicFunctionality;

    public static bool IsGamepadActive() => gamepadActive;
}

public class Localization
{
    // The names of the bound keys, by the token's name after $KEY_.
    private static readonly Dictionary<string, string> keyboard = new Dictionary<string, string>
    {
        { "Use", "E" }, { "AltPlace", "Left Shift" }, { "AltKeys", "Left Alt" },
    };

    private static readonly Dictionary<string, string> gamepad = new Dictionary<string, string>
    {
        { "Use", "A" }, { "AltPlace", "LB" }, { "AltKeys", "LT" },
    };

    public static Localization instance { get; } = new Localization();

    /// <summary>Turns $KEY_ tokens into the names of the keys of the device in use.</summary>
    public string Localize(string text)
    {
        var keys = ZInput.IsGamepadActive() ? gamepad : keyboard;
        return Regex.Replace(text, @"\$KEY_(\w+)", m => keys.TryGetValue(m.Groups[1].Value, out var key) ? key : m.Value);
    }
}

/// <summary>A ward: inside its radius, only the players it permits may use doors.</summary>
public class PrivateArea : MonoBehaviour
{
    private static readonly List<PrivateArea> wards = new List<PrivateArea>();

    public float m_radius = 10f;
    public bool permitted;

    private void Awake()
    {
        wards.Add(this);
    }

    public static bool CheckAccess(Vector3 point, float radius)
    {
        foreach (var ward in wards)
            if (ward != null && !ward.permitted && Vector3.Distance(ward.transform.position, point) <= ward.m_radius + radius)
                return false;
        return true;
    }
}

/// <summary>A door. Its ZNetView must be added to the object before it.</summary>
public class Door : MonoBehaviour
{
    public string m_name = "Door";
    public ItemDrop m_keyItem;
    public bool m_canNotBeClosed;
    public bool m_checkGuardStone = true;
    public ZNetView m_nview;

    // How long the door swings after it opens or closes; it cannot be used meanwhile.
    public float swingSeconds = 1f;
    private float lastChange = float.NegativeInfinity;

    private void Awake()
    {
        m_nview = GetComponent<ZNetView>();
        if (m_nview == null)
            return;

        // Toggles the state on the owner, wherever it was sent from: 0 closed; open to the front
        // (1) or to the back (-1), as the parameter says.
        m_nview.Register("UseDoor", parameters =>
        {
            var zdo = m_nview.GetZDO();
            zdo.Set(ZDOVars.s_state, zdo.GetInt(ZDOVars.s_state, 0) != 0 ? 0 : (bool)parameters[0] ? 1 : -1);
            lastChange = Time.time;
        });
    }

    public bool CanInteract() => Time.time - lastChange >= swingSeconds;

    /// <summary>A player's use. A locked door is taken to be used by a player who has its key.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool Interact(Humanoid character, bool hold, bool alt)
    {
        if (hold || m_nview == null || !m_nview.IsValid() || !CanInteract())
            return false;
        if (m_checkGuardStone && !PrivateArea.CheckAccess(transform.position, 0f))
            return false;
        if (m_canNotBeClosed && IsOpen())
            return false;

        Open();
        return true;
    }

    /// <summary>Opens a closed door and closes an open one; the stand-in's player always faces its front.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Open()
    {
        m_nview.InvokeRPC("UseDoor", true);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetHoverText()
    {
        if (m_nview == null || !m_nview.IsValid() || (m_canNotBeClosed && IsOpen()))
            return "";

        return Localization.instance.Localize(
            m_name + "\n[<color=yellow><b>$KEY_Use</b></color>] " + (IsOpen() ? "Close" : "Open"));
    }

    private bool IsOpen() => m_nview.GetZDO().GetInt(ZDOVars.s_state, 0) != 0;
}
