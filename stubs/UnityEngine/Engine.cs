// A plain stand-in for the Unity engine, written for this project: the frame loop, time, input,
// scenes and the application. Engine is the host's side of it: the start registers the scenes'
// builders, sets the keys and axes held, runs frames and reads whether the game quit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static readonly HashSet<KeyCode> Keys = new HashSet<KeyCode>();
        public static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
        public static bool QuitRequested;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static string activeScene = "";
        internal static float time;
        private static readonly List<Object> doomed = new List<Object>();
        private static readonly List<(string name, LoadSceneMode mode)> loads = new List<(string, LoadSceneMode)>();
        private static readonly List<Coroutine> routines = new List<Coroutine>();
        private static readonly List<(MonoBehaviour owner, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        private static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        private static int frame;

        /// <summary>An object outside the scene, for Instantiate to copy: it neither wakes nor runs.</summary>
        public static GameObject Template(string name) { return new GameObject(name, false); }

        /// <summary>Runs one frame of the given length, in real time.</summary>
        public static void Frame(float seconds)
        {
            var end = clock.Elapsed.TotalSeconds + seconds;
            frame++;
            Time.deltaTime = seconds * Time.timeScale;
            time += Time.deltaTime;
            foreach (var behaviour in Live<MonoBehaviour>().Where(b => !b.started))
            {
                behaviour.started = true;
                behaviour.Send("Start");
            }
            Physics();
            foreach (var behaviour in Live<MonoBehaviour>().Where(b => b.started)) { behaviour.Send("Update"); }
            foreach (var routine in routines.ToList().Where(r => r.frame < frame && time >= r.waitUntil)) { Step(routine); }
            foreach (var call in invokes.Where(i => time >= i.at).ToList())
            {
                invokes.Remove(call);
                call.owner.Send(call.method);
            }
            EndOfFrame();
            while (clock.Elapsed.TotalSeconds < end) { Thread.Sleep(1); }
        }

        internal static List<T> Live<T>()
        {
            return objects.Where(o => o.activeSelf).SelectMany(o => o.components.OfType<T>()).ToList();
        }

        // Rigidbodies move by their velocity; boxes that start to touch, one of them with a
        // Rigidbody, are told once per contact.
        private static void Physics()
        {
            // Bodies move only by their velocity. Unlike in Unity, there is no gravity, drag or
            // push-back, so solid boxes pass through each other.
            foreach (var body in Live<Rigidbody>()) { body.transform.position += body.velocity * Time.deltaTime; }
            var colliders = Live<Collider>();
            var touching = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if (a.GetComponent<Rigidbody>() == null && b.GetComponent<Rigidbody>() == null) { continue; }
                    if (!a.Touches(b)) { continue; }
                    touching.Add((a, b));
                    if (contacts.Contains((a, b))) { continue; }
                    // Only Enter messages are sent; Unity also sends Stay and Exit.
                    if (a.isTrigger || b.isTrigger)
                    {
                        a.gameObject.SendMessage("OnTriggerEnter", b);
                        b.gameObject.SendMessage("OnTriggerEnter", a);
                    }
                    else
                    {
                        a.gameObject.SendMessage("OnCollisionEnter", new Collision(b.gameObject));
                        b.gameObject.SendMessage("OnCollisionEnter", new Collision(a.gameObject));
                    }
                }
            }
            contacts = touching;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine, frame = frame };
            routines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutine(Coroutine coroutine) { routines.Remove(coroutine); }

        private static void Step(Coroutine coroutine)
        {
            coroutine.frame = frame;
            if (!coroutine.routine.MoveNext())
            {
                routines.Remove(coroutine);
                return;
            }
            // Any yielded value other than WaitForSeconds waits one frame, including a nested
            // coroutine, which Unity would wait for until it finishes.
            var wait = coroutine.routine.Current as WaitForSeconds;
            coroutine.waitUntil = time + (wait == null ? 0 : wait.seconds);
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay) { invokes.Add((owner, method, time + delay)); }

        internal static void Destroy(Object obj) { doomed.Add(obj); }

        internal static void Load(string name, LoadSceneMode mode) { loads.Add((name, mode)); }

        private static void EndOfFrame()
        {
            while (doomed.Count > 0 || loads.Count > 0)
            {
                foreach (var obj in doomed.ToList())
                {
                    doomed.Remove(obj);
                    Kill(obj);
                }
                if (loads.Count == 0) { continue; }
                var load = loads[0];
                loads.RemoveAt(0);
                if (load.mode == LoadSceneMode.Single)
                {
                    foreach (var obj in objects.ToList()) { Kill(obj); }
                    activeScene = load.name;
                }
                Action build;
                if (Scenes.TryGetValue(load.name, out build)) { build(); }
            }
        }

        private static void Kill(Object obj)
        {
            if (obj.destroyed) { return; }
            var gameObject = obj as GameObject;
            var component = obj as Component;
            if (gameObject != null)
            {
                foreach (var child in gameObject.transform.children.ToList()) { Kill(child.gameObject); }
                foreach (var part in gameObject.components.ToList()) { Kill(part); }
                objects.Remove(gameObject);
            }
            else if (component != null)
            {
                // Unlike Unity, no OnDisable is sent before OnDestroy.
                component.Send("OnDestroy");
                component.gameObject.components.Remove(component);
                routines.RemoveAll(r => ReferenceEquals(r.owner, component));
                invokes.RemoveAll(i => ReferenceEquals(i.owner, component));
            }
            obj.destroyed = true;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float waitUntil;
        internal int frame;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    /// <summary>
    /// These members' numbers differ from those of Unity's KeyCode.
    /// </summary>
    public enum KeyCode { None, Return, Escape, Space, Minus, Mouse0, Mouse1, Mouse2 }

    public static class Input
    {
        public static bool GetKey(KeyCode key) { return Engine.Keys.Contains(key); }
        public static bool GetMouseButton(int button) { return Engine.Keys.Contains(KeyCode.Mouse0 + button); }

        public static float GetAxis(string axisName)
        {
            float value;
            return Engine.Axes.TryGetValue(axisName, out value) ? value : 0f;
        }
    }

    public static class Application
    {
        public static void LoadLevel(string name) { SceneManager.LoadScene(name); }
        /// <summary>
        /// This only sets the flag the host checks and frames keep running, unlike Unity, which
        /// shuts the player down.
        /// </summary>
        public static void Quit() { Engine.QuitRequested = true; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { Engine.Load(sceneName, mode); }
        public static Scene GetActiveScene() { return new Scene { name = Engine.activeScene }; }
    }
}
