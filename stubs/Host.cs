// A plain stand-in for the Unity engine: the host's side, which runs the frames, the physics, the
// coroutines and the loading of levels, and keeps the player's settings and the resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public static class Application {
        /// <summary>
        /// The builder of each level, registered by the host under the level's name.
        /// </summary>
        public static Dictionary<string, Action> levels = new Dictionary<string, Action>();
        public static string loadedLevelName;
        static string next;
        internal static List<GameObject> destroyed = new List<GameObject>();
        static List<(MonoBehaviour owner, IEnumerator routine, float due)> routines = new List<(MonoBehaviour, IEnumerator, float)>();

        /// <summary>
        /// Takes effect at the end of the frame.
        /// </summary>
        public static void LoadLevel(string name) {
            next = name;
        }

        /// <summary>
        /// One frame of 0.02 s of game time: Start where it is due, FixedUpdate, the physics step,
        /// Update, the coroutines that are due, then the objects destroyed and a pending level load.
        /// </summary>
        public static void Frame() {
            foreach (var behaviour in Behaviours()) {
                if (behaviour.started) continue;
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            foreach (var behaviour in Behaviours()) Call(behaviour, "FixedUpdate");
            Physics.Step();
            foreach (var behaviour in Behaviours()) Call(behaviour, "Update");
            foreach (var r in routines.ToArray()) {
                if (r.due > Time.timeSinceLevelLoad) continue;
                routines.Remove(r);
                Resume(r.owner, r.routine);
            }
            Time.timeSinceLevelLoad += Time.step;
            Input.keys.Clear();
            GameObject.scene.RemoveAll(destroyed.Contains);
            destroyed.Clear();
            if (next == null) return;
            GameObject.scene.Clear();
            routines.Clear();
            Time.timeSinceLevelLoad = 0;
            loadedLevelName = next;
            next = null;
            Console.WriteLine(loadedLevelName);
            levels[loadedLevelName]();
        }

        static MonoBehaviour[] Behaviours() => GameObject.scene.SelectMany(o => o.components).OfType<MonoBehaviour>().ToArray();

        /// <summary>
        /// Sends a message to every behaviour of the object.
        /// </summary>
        internal static void Send(GameObject target, string message, object argument = null) {
            foreach (var behaviour in target.components.OfType<MonoBehaviour>().ToArray()) Call(behaviour, message, argument);
        }

        /// <summary>
        /// Calls the behaviour's method of that name, private ones included, with or without its
        /// parameter; one that returns IEnumerator runs as a coroutine.
        /// </summary>
        static void Call(MonoBehaviour behaviour, string message, object argument = null) {
            var method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null || !GameObject.scene.Contains(behaviour.gameObject)) return;
            var result = method.Invoke(behaviour, method.GetParameters().Length > 0 ? new[] { argument } : null);
            Resume(behaviour, result as IEnumerator);
        }

        /// <summary>
        /// Runs a coroutine of an object still in the scene up to its next yield; a WaitForSeconds
        /// puts the rest off by that much game time.
        /// </summary>
        static void Resume(MonoBehaviour owner, IEnumerator routine) {
            if (routine == null || !GameObject.scene.Contains(owner.gameObject) || !routine.MoveNext()) return;
            routines.Add((owner, routine, Time.timeSinceLevelLoad + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
        }
    }

    public static class Time {
        internal const float step = .02f;
        public static float timeSinceLevelLoad { get; internal set; }
    }

    public static class Physics {
        /// <summary>
        /// Finds the nearest box that the ray enters; a box that holds the origin is left out.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit) {
            hit = new RaycastHit { distance = float.MaxValue };
            foreach (var o in GameObject.scene) {
                var box = o.GetComponent<BoxCollider>();
                if (box == null) continue;
                float enter = float.MinValue, exit = float.MaxValue;
                for (int i = 0; i < 3; i++) {
                    float a = (o.transform.position[i] - box.size[i] / 2 - origin[i]) / direction[i];
                    float b = (o.transform.position[i] + box.size[i] / 2 - origin[i]) / direction[i];
                    enter = Math.Max(enter, Math.Min(a, b));
                    exit = Math.Min(exit, Math.Max(a, b));
                }
                if (enter > 0 && enter <= exit && enter < hit.distance) hit = new RaycastHit { transform = o.transform, distance = enter };
            }
            return hit.transform != null;
        }

        /// <summary>
        /// Moves each rigidbody and bounces it off the solid boxes it then overlaps, pushing it out
        /// along the axis of least overlap, with OnCollisionEnter to both objects. Then each
        /// trigger box gets OnTriggerExit, OnTriggerEnter or OnTriggerStay for what it stopped,
        /// started or goes on overlapping.
        /// </summary>
        internal static void Step() {
            var all = GameObject.scene.ToArray();
            foreach (var o in all) {
                var body = o.rigidbody;
                if (body == null) continue;
                for (int i = 0; i < 3; i++) o.transform.position[i] += body.velocity[i] * Time.step;
                foreach (var other in all) {
                    if (other == o || !Overlaps(o, other) || Box(other).isTrigger) continue;
                    int axis = Overlap(o, other, 0) < Overlap(o, other, 1) ? 0 : 1;
                    float side = o.transform.position[axis] < other.transform.position[axis] ? -1 : 1;
                    o.transform.position[axis] += side * Overlap(o, other, axis);
                    body.velocity[axis] = side * Math.Abs(body.velocity[axis]);
                    Application.Send(o, "OnCollisionEnter", new Collision { gameObject = other });
                    Application.Send(other, "OnCollisionEnter", new Collision { gameObject = o });
                }
            }
            foreach (var o in all) {
                var box = Box(o);
                if (box == null || !box.isTrigger) continue;
                var now = GameObject.scene.Where(other => other != o && Overlaps(o, other)).ToList();
                foreach (var gone in box.touching.Except(now)) Application.Send(o, "OnTriggerExit");
                foreach (var other in now) Application.Send(o, box.touching.Contains(other) ? "OnTriggerStay" : "OnTriggerEnter");
                box.touching = now;
            }
        }

        static BoxCollider Box(GameObject o) => o.GetComponent<BoxCollider>();

        static float Overlap(GameObject a, GameObject b, int i) => (Box(a).size[i] + Box(b).size[i]) / 2 - Math.Abs(a.transform.position[i] - b.transform.position[i]);

        static bool Overlaps(GameObject a, GameObject b) => GameObject.scene.Contains(a) && GameObject.scene.Contains(b) && Box(b) != null && Enumerable.Range(0, 3).All(i => Overlap(a, b, i) > 0);
    }

    public static class Input {
        /// <summary>
        /// The keys that the host saw pressed in this frame.
        /// </summary>
        public static HashSet<KeyCode> keys = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => keys.Contains(key);
    }

    /// <summary>
    /// Keeps its ints for the run.
    /// </summary>
    public static class PlayerPrefs {
        static Dictionary<string, int> ints = new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue) => ints.TryGetValue(key, out var value) ? value : defaultValue;

        public static void SetInt(string key, int value) {
            ints[key] = value;
        }
    }

    public static class Resources {
        /// <summary>
        /// A Material named after the file where one stands under Resources/ beside the program.
        /// </summary>
        public static Object Load(string path) =>
            File.Exists(Path.Combine(AppContext.BaseDirectory, "Resources", path + ".mat")) ? new Material { name = Path.GetFileName(path) } : null;
    }
}
