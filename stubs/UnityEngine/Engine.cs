// Stand-in for the Unity engine: the loop, coroutines, time, input, layers, scenes and random
// numbers, written from the game's calls. Not the engine itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine {
    /// <summary>
    /// The host's side of the loop: it runs frames; the scene is built by the function registered
    /// with SceneManager.
    /// </summary>
    public static class Engine {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> doomed = new List<GameObject>();
        static List<Coroutine> routines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static bool loading;
        internal static int frame;

        public static void Frame(float seconds = 0.02f) {
            frame++;
            Time.deltaTime = seconds * Time.timeScale;
            Time.timeSinceLevelLoad += Time.deltaTime;
            foreach (MonoBehaviour b in Behaviours()) {
                if (!b.started && b.isActiveAndEnabled) {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            EventSystems.Pointer.Process();
            ForEach("Update");
            foreach (Coroutine c in routines.ToList()) {
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) {
                    c.done = true;
                } else if (c.frame < frame && c.Ready()) {
                    Resume(c);
                }
            }
            routines.RemoveAll(c => c.done);
            if (Time.deltaTime > 0) {
                Physics2D.Step(Time.deltaTime);
            }
            ForEach("LateUpdate");
            Input.EndFrame();
            foreach (GameObject g in doomed.ToList()) {
                Remove(g);
            }
            doomed.Clear();
            if (SceneManager.pending != null) {
                Load(SceneManager.scenes[SceneManager.pending]);
            }
        }

        static List<MonoBehaviour> Behaviours() =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();

        static void ForEach(string message) {
            foreach (MonoBehaviour b in Behaviours()) {
                if (b && b.started && b.isActiveAndEnabled) {
                    Send(b, message);
                }
            }
        }

        /// <summary>
        /// Destroyed this frame: the real loop steps physics before Update, so such an object never
        /// takes part in it again.
        /// </summary>
        internal static bool Doomed(GameObject o) {
            for (Transform t = o.transform; doomed.Count > 0 && t is not null; t = t.parent) {
                if (doomed.Contains(t.gameObject)) {
                    return true;
                }
            }
            return false;
        }

        static void Remove(GameObject g) {
            g.transform.parent?.children.Remove(g.transform);
            foreach (Transform t in g.GetComponentsInChildren<Transform>(true)) {
                objects.Remove(t.gameObject);
                t.gameObject.destroyed = true;
                t.gameObject.components.ForEach(c => c.destroyed = true);
            }
        }

        static void Load(Action build) {
            SceneManager.pending = null;
            foreach (GameObject g in objects.ToList()) {
                Remove(g);
            }
            routines.Clear();
            Time.timeSinceLevelLoad = 0;
            loading = true;
            build();
            loading = false;
            foreach (GameObject g in objects.Where(o => o.transform.parent is null).ToList()) {
                Wake(g);
            }
        }

        /// <summary>
        /// Awake (once) and OnEnable for the behaviours that are now active under g.
        /// </summary>
        internal static void Wake(GameObject g) {
            if (loading || !g.activeInHierarchy) {
                return;
            }
            foreach (MonoBehaviour b in g.GetComponentsInChildren<MonoBehaviour>()) {
                if (!b.awoken) {
                    b.awoken = true;
                    Send(b, "Awake");
                }
                if (b.enabled) {
                    Send(b, "OnEnable");
                }
            }
        }

        /// <summary>
        /// Calls a message by name, public or private, on an active object's enabled behaviour.
        /// </summary>
        internal static void Send(MonoBehaviour b, string name, params object[] args) {
            Type type = b.GetType();
            if (!messages.TryGetValue((type, name), out MethodInfo m)) {
                for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType) {
                    m = t.GetMethod(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                }
                messages[(type, name)] = m;
            }
            if (m != null && b && b.gameObject.activeInHierarchy && (b.enabled || name == "Awake")) {
                try {
                    m.Invoke(b, args);
                } catch (TargetInvocationException e) {
                    Console.Error.WriteLine(e.InnerException);
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
            var c = new Coroutine { owner = owner, routine = routine };
            routines.Add(c);
            Resume(c);
            return c;
        }

        static void Resume(Coroutine c) {
            try {
                c.done = !c.routine.MoveNext();
            } catch (Exception e) {
                Console.Error.WriteLine(e);
                c.done = true;
            }
            c.frame = frame;
            c.wait = c.done ? null : c.routine.Current;
            if (c.done) {
                foreach (Coroutine waiting in routines.Where(r => r.wait == c && !r.done).ToList()) {
                    Resume(waiting);
                }
            }
            if (c.wait is WaitForSeconds w) {
                c.until = Time.timeSinceLevelLoad + w.seconds;
            }
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal bool done;
        internal int frame;
        internal float until;

        internal bool Ready() => wait switch {
            WaitForSeconds _ => Time.timeSinceLevelLoad >= until,
            WaitUntil u => u.predicate(),
            Coroutine inner => inner.done,
            _ => true,
        };
    }

    public sealed class WaitForSeconds : YieldInstruction {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitUntil {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
    }

    public static class Time {
        public static float deltaTime { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static float timeScale = 1;
    }

    /// <summary>
    /// The numbers behind these members differ from Unity's KeyCode, where A is 97 and Mouse0 is
    /// 323.
    /// </summary>
    public enum KeyCode { None, A, D, S, W, Escape, Mouse0, Mouse1 }

    /// <summary>
    /// Keys and the pointer, as the host sets them; "up" holds for the frame after the release.
    /// </summary>
    public static class Input {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();
        public static Vector3 mousePosition;

        public static void SetKey(KeyCode key, bool down) {
            if (down) {
                held.Add(key);
            } else {
                held.Remove(key);
            }
        }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !held.Contains(key) && before.Contains(key);
        internal static bool GetKeyDown(KeyCode key) => held.Contains(key) && !before.Contains(key);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        internal static void EndFrame() {
            before.Clear();
            before.UnionWith(held);
        }
    }

    public struct LayerMask {
        static readonly string[] names = { "Default", "OnSurface", "AboveSurface", "Overlap", "Invisible" };
        /// <summary>
        /// Layers come from this fixed list, the index being the layer; Unity reads them from the
        /// project's settings.
        /// </summary>
        public static int NameToLayer(string name) => Array.IndexOf(names, name);
    }

    public static class Application {
        public static bool quit { get; private set; }
        /// <summary>
        /// Only sets the flag that Host.Main's read loop checks; Unity's Application.Quit closes
        /// the running player.
        /// </summary>
        public static void Quit() => quit = true;
    }

    public static class Random {
        static System.Random random = new System.Random(0);
        public static void InitState(int seed) => random = new System.Random(seed);
        /// <summary>
        /// Gives values from min up to but not including max, as NextDouble stays below 1; Unity's
        /// float Range can also return max itself.
        /// </summary>
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);

        public static Vector2 insideUnitCircle {
            get {
                float a = Range(0, 2 * MathF.PI), r = MathF.Sqrt(Range(0, 1));
                return new Vector2(MathF.Cos(a) * r, MathF.Sin(a) * r);
            }
        }
    }

    public static class Mathf {
        public const float Deg2Rad = MathF.PI / 180, Rad2Deg = 180 / MathF.PI;
        /// <summary>
        /// Math.Clamp throws ArgumentException when min is greater than max; Unity's Mathf.Clamp
        /// returns a value instead.
        /// </summary>
        public static float Clamp(float v, float min, float max) => Math.Clamp(v, min, max);
        public static int FloorToInt(float f) => (int)MathF.Floor(f);
        public static int RoundToInt(float f) => (int)MathF.Round(f);
    }
}

namespace UnityEngine.SceneManagement {
    public static class SceneManager {
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string pending;

        /// <summary>
        /// The host registers the function that builds a scene; loading runs it anew at the end of
        /// the frame.
        /// </summary>
        public static void Register(string name, Action build) => scenes[name] = build;
        public static void LoadScene(string name) => pending = name;
    }
}
