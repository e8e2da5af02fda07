// Stand-in for the Unity engine: the members that the plugin and the game's stand-ins call, and
// the frame loop, which the real engine runs by itself and the host steps here (Time.Step).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static float Distance(Vector3 a, Vector3 b) =>
            (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
    }

    public class Object
    {
        private bool destroyed;

        public string name { get; set; }

        /// <summary>Destroying a GameObject destroys its components with it.</summary>
        public static void Destroy(Object obj)
        {
            if ((object)obj == null)
                return;

            obj.destroyed = true;
            if (obj is GameObject gameObject)
                foreach (var component in gameObject.components)
                    component.destroyed = true;
        }

        // As in the engine, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => base.GetHashCode();

        private static bool IsNull(Object obj) => (object)obj == null || obj.destroyed;
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
        }

        public Transform transform { get; } = new Transform();

        public bool activeSelf { get; private set; } = true;

        /// <summary>An active object wakes the new component at once; an inactive one when it is activated.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            if (activeSelf)
                component.Wake();
            return component;
        }

        public T GetComponent<T>() where T : Component => components.Find(c => c is T && c != null) as T;

        public void SetActive(bool value)
        {
            activeSelf = value;
            if (value)
                foreach (var component in components.ToArray())
                    component.Wake();
        }
    }

    public sealed class Transform
    {
        public Vector3 position;
    }

    public class Component : Object
    {
        private bool awake;

        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

        // The engine calls a component's Awake, public or not, once.
        internal void Wake()
        {
            if (awake)
                return;

            awake = true;
            GetType().GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(this, null);
        }
    }

    public class MonoBehaviour : Component
    {
        /// <summary>Runs the routine up to its first yield; Time.Step resumes it from there.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            coroutine.Resume();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            Coroutine.running.Remove(routine);
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine
    {
        // The coroutines that wait to be resumed, in the order they were started.
        internal static readonly List<Coroutine> running = new List<Coroutine>();

        private readonly MonoBehaviour owner;
        private readonly IEnumerator routine;
        private float resumeAt;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal void Resume()
        {
            running.Remove(this);
            if (!routine.MoveNext())
                return;

            // Anything but WaitForSeconds waits for the next frame.
            resumeAt = Time.time + (routine.Current is WaitForSeconds wait ? wait.seconds : 0f);
            running.Add(this);
        }

        internal static void ResumeDue()
        {
            foreach (var coroutine in running.ToArray())
            {
                // A destroyed behaviour's coroutines stop; one stopped earlier in this frame is skipped.
                if (coroutine.owner == null)
                    running.Remove(coroutine);
                else if (running.Contains(coroutine) && Time.time >= coroutine.resumeAt)
                    coroutine.Resume();
            }
        }
    }

    public static class Time
    {
        /// <summary>Game time in seconds.</summary>
        public static float time { get; private set; }

        /// <summary>One frame, as the host runs it: game time moves on, and due coroutines resume.</summary>
        public static void Step(float deltaTime)
        {
            time += deltaTime;
            Coroutine.ResumeDue();
        }
    }
}
