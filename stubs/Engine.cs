// Stand-in for Unity: the engine loop, time, input, scenes, the application and logging.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Not in Unity: the host's player loop, which the example and the tests drive. Each Step is
    /// one frame at 50 frames a second: due Starts, FixedUpdate, trigger events, due Starts,
    /// Update, then due Invokes and a scene load that was asked for, which sends OnDestroy to the
    /// old scene's awoken scripts and runs the new scene's Starts at once.
    /// </summary>
    public static class EngineLoop
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<(MonoBehaviour target, string method, float time)> Invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static Action[] scenes;
        internal static int sceneToLoad = -1;

        public static bool Running { get; internal set; }

        /// <summary>Starts afresh on the scenes of the build, in order, and loads scene 0.</summary>
        public static void Load(params Action[] buildScenes)
        {
            scenes = buildScenes;
            Time.time = 0;
            Time.timeScale = 1;
            Random.InitState(0);
            Running = true;
            LoadScene(0);
        }

        public static void Step()
        {
            Time.deltaTime = Time.fixedDeltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            RunStarts();
            Call("FixedUpdate");
            Physics.UpdateTriggers();
            RunStarts();
            Call("Update");
            foreach (var due in Invokes.Where(i => i.time <= Time.time).ToList())
            {
                Invokes.Remove(due);
                if (due.target != null) Send(due.target, due.method);
            }
            if (sceneToLoad < 0) return;
            int index = sceneToLoad;
            sceneToLoad = -1;
            LoadScene(index);
        }

        static void LoadScene(int index)
        {
            foreach (var behaviour in behaviours.Where(b => b.awoken).ToList()) Send(behaviour, "OnDestroy");
            foreach (GameObject gameObject in Objects)
            {
                gameObject.destroyed = true;
                gameObject.components.ForEach(c => c.destroyed = true);
            }
            Objects.Clear();
            behaviours.Clear();
            Invokes.Clear();
            scenes[index]();
            RunStarts();
        }

        internal static void Add(MonoBehaviour behaviour)
        {
            int order = Order(behaviour);
            behaviours.Insert(behaviours.FindLastIndex(b => Order(b) <= order) + 1, behaviour);
            if (behaviour.gameObject.activeInHierarchy) Wake(behaviour);
        }

        static int Order(MonoBehaviour behaviour) =>
            behaviour.GetType().GetCustomAttribute<DefaultExecutionOrder>()?.order ?? 0;

        internal static void WakeActive()
        {
            foreach (var behaviour in behaviours.Where(b => !b.awoken && b.gameObject.activeInHierarchy).ToList()) Wake(behaviour);
        }

        static void Wake(MonoBehaviour behaviour)
        {
            behaviour.awoken = true;
            Send(behaviour, "Awake");
        }

        static bool Ready(MonoBehaviour behaviour) => behaviour.enabled && behaviour.gameObject.activeInHierarchy;

        // Starts that become due while Starts run are run too, before the next callback.
        static void RunStarts()
        {
            List<MonoBehaviour> due;
            while ((due = behaviours.Where(b => !b.started && Ready(b)).ToList()).Count > 0)
            {
                foreach (var behaviour in due)
                {
                    if (!Ready(behaviour)) continue;
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
        }

        static void Call(string method)
        {
            foreach (var behaviour in behaviours.ToList())
            {
                if (behaviour.started && Ready(behaviour)) Send(behaviour, method);
            }
        }

        internal static void SendToAll(GameObject gameObject, string method, object argument)
        {
            foreach (var behaviour in gameObject.components.OfType<MonoBehaviour>().ToList()) Send(behaviour, method, argument);
        }

        // An exception in a callback is logged and the frame goes on, as in Unity.
        static void Send(MonoBehaviour behaviour, string method, params object[] arguments)
        {
            Type type = behaviour.GetType();
            if (!methods.TryGetValue((type, method), out MethodInfo info))
            {
                for (Type t = type; info == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    info = t.GetMethod(method, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                }
                methods[(type, method)] = info;
            }
            try
            {
                info?.Invoke(behaviour, arguments);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime => 0.02f;
        public static float timeScale = 1;
    }

    /// <summary>The example sets the state of the axes, the mouse and the keys for each frame.</summary>
    public static class Input
    {
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static readonly HashSet<int> mouseButtonsDown = new HashSet<int>();
        public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static Vector3 mousePosition;

        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0f;
        public static bool GetMouseButtonDown(int button) => mouseButtonsDown.Contains(button);
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    }

    public enum KeyCode
    {
        Escape = 27,
    }

    public static class Application
    {
        public static bool isPlaying => true;
        public static void Quit() => EngineLoop.Running = false;
    }

    public static class LayerMask
    {
        /// <summary>The project's layers by name, which the example sets as its settings would.</summary>
        public static readonly Dictionary<string, int> layers = new Dictionary<string, int> { ["Default"] = 0 };

        public static int GetMask(params string[] layerNames) =>
            layerNames.Where(layers.ContainsKey).Aggregate(0, (mask, layer) => mask | 1 << layers[layer]);
    }

    public static class Debug
    {
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawSphere(Vector3 center, float radius)
        {
        }
        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The scene is destroyed at the end of the frame and built again.
        public static void LoadScene(int sceneBuildIndex) => EngineLoop.sceneToLoad = sceneBuildIndex;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
}
