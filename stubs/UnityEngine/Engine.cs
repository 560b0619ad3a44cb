// Stand-in for the Unity engine's runtime: the frame loop with the scripts' lifecycle and coroutines,
// Time, Input, Camera, Cursor, Application and Debug. Engine itself is the host's side, which Unity keeps
// inside the player: the player (stubs/Player) loads its scene and runs frames through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static bool loading;
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        // Empties the scene and the clock, then builds a new scene and calls Awake once every object has its fields
        public static void Load(Action buildScene)
        {
            objects.Clear();
            coroutines.Clear();
            Time.realtimeSinceStartup = 0;
            Input.mousePosition = Vector3.zero;
            Input.mouseButtonHeld = false;
            loading = true;
            try { buildScene(); }
            finally { loading = false; }
            foreach (var behaviour in Scene().SelectMany(o => o.GetComponents<MonoBehaviour>()).ToList()) Send(behaviour, "Awake");
        }

        // Keeps an object out of the scene, to be instantiated
        public static GameObject Prefab(GameObject gameObject)
        {
            gameObject.isPrefab = true;
            return gameObject;
        }

        public static IEnumerable<GameObject> SceneRoots() => Scene().Where(o => o.transform.parent == null).ToList();

        internal static IEnumerable<GameObject> Scene() => objects.Where(o => o.InScene);

        internal static IEnumerable<MonoBehaviour> Behaviours(GameObject root) =>
            root.GetComponents<MonoBehaviour>().Concat(root.transform.children.SelectMany(child => Behaviours(child.gameObject)));

        // One frame: Start for the scripts not yet started, in the order their objects were made, then Update, then coroutines
        public static void Frame()
        {
            Time.realtimeSinceStartup += Time.deltaTime;
            var behaviours = Scene().SelectMany(o => o.GetComponents<MonoBehaviour>()).ToList();
            foreach (var behaviour in behaviours.Where(b => !b.started && b.enabled).ToList())
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            foreach (var behaviour in behaviours.Where(b => b.started && b.enabled && !b.gameObject.destroyed)) Send(behaviour, "Update");
            foreach (var coroutine in coroutines.ToList())
                if (!coroutine.done && coroutine.resumeAt <= Time.realtimeSinceStartup) Step(coroutine);
            coroutines.RemoveAll(c => c.done);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        // Runs a coroutine up to its next yield; null waits a frame, WaitForSecondsRealtime its time
        static void Step(Coroutine coroutine)
        {
            try
            {
                coroutine.done = !coroutine.routine.MoveNext();
            }
            catch (Exception e)
            {
                coroutine.done = true;
                Debug.LogException(e);
            }
            var wait = coroutine.routine.Current as WaitForSecondsRealtime;
            coroutine.resumeAt = Time.realtimeSinceStartup + (wait == null ? Time.deltaTime : Math.Max(wait.waitTime, Time.deltaTime));
        }

        // Calls a script's message method by name, private or public; an exception is logged and the frame goes on
        internal static void Send(MonoBehaviour behaviour, string message)
        {
            var key = (behaviour.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
            {
                for (var type = key.Item1; method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                    method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                messages[key] = method;
            }
            Guard(() => method?.Invoke(behaviour, null));
        }

        internal static void Guard(Action call)
        {
            try { call(); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    public static class Time
    {
        // A fixed simulated frame, exact in binary, so that waits take no real time and runs repeat
        public static float deltaTime => 1f / 32f;
        public static float realtimeSinceStartup { get; internal set; }
    }

    public static class Input
    {
        // The player's pointer, in screen coordinates (the same as the world's here)
        public static Vector3 mousePosition { get; set; }
        public static bool mouseButtonHeld { get; set; }

        public static bool GetMouseButton(int button) => button == 0 && mouseButtonHeld;
    }

    public class Camera : Behaviour
    {
        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").FirstOrDefault()?.GetComponent<Camera>();

        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public static class Cursor
    {
        public static bool visible = true;
    }

    public static class Application
    {
        // Unity's place on Linux: ~/.config/unity3d/<company>/<product>
        public static string persistentDataPath { get; set; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), "unity3d", "DefaultCompany", "Bob PicRoss");
        public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        public static event Action quitting;

        public static void Quit() => quitting?.Invoke();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(message);

        public static void LogError(object message) => Console.Error.WriteLine(message);

        public static void LogException(Exception exception) => Console.Error.WriteLine(exception);
    }
}
