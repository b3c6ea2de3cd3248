// Stand-in for the Unity engine: a plain scene of named objects with positions and renderers,
// loaded from named layouts, with Start called on each MonoBehaviour. Not Unity; only what gunpowder calls.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public struct Vector3 {
        public float x, y, z;

        public Vector3(float x, float y, float z) {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static float Distance(Vector3 a, Vector3 b) =>
            (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));

        /// <summary>
        /// Uses the default float format, so (1, 0, 0) prints as the tests expect; Unity's own
        /// Vector3 prints a fixed number of decimals.
        /// </summary>
        public override string ToString() => $"({x}, {y}, {z})";
    }

    public class Transform {
        public Vector3 position;
    }

    public class Renderer {
        public bool enabled = true;
    }

    public class MonoBehaviour {
    }

    public class GameObject {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<object> components = new List<object>();

        public string name;
        public Transform transform = new Transform();

        public GameObject(string name) {
            this.name = name;
            scene.Add(this);
        }

        public Renderer renderer => GetComponent<Renderer>();

        public static GameObject Find(string name) => scene.Find(o => o.name == name);

        public T AddComponent<T>() where T : new() {
            T component = new T();
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => (T)components.Find(c => c is T);
    }

    public static class Debug {
        public static void Log(object message) => Console.Out.WriteLine(message);

        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    public static class Application {
        static readonly Dictionary<string, Action> levels = new Dictionary<string, Action>();
        static string pending;

        // Names the layout that lays out a level's objects each time it loads.
        public static void AddLevel(string name, Action layout) => levels[name] = layout;

        public static void LoadLevel(string name) {
            if (!levels.ContainsKey(name)) {
                throw new ArgumentException($"No level named '{name}'");
            }
            pending = name;
        }

        // Loads each pending level, as at the end of a frame, until none is pending.
        public static void Run() {
            while (pending != null) {
                string name = pending;
                pending = null;
                GameObject.scene.Clear();
                levels[name]();
                foreach (GameObject o in GameObject.scene.ToArray()) {
                    foreach (object c in o.components.ToArray()) {
                        if (c is MonoBehaviour) {
                            c.GetType().GetMethod("Start")?.Invoke(c, null);
                        }
                    }
                }
            }
        }
    }
}
