// A plain stand-in for the Unity engine: the objects, components and values that the scripts use.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public class Object {
        public string name;

        /// <summary>
        /// Takes the object out of the scene at the end of the frame; the host then runs no more of
        /// its coroutines.
        /// </summary>
        public static void Destroy(Object obj) {
            Application.destroyed.Add(obj as GameObject);
        }

        /// <summary>
        /// Puts a copy of the object, with copies of its components, into the scene.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
            var from = (GameObject)original;
            var copy = new GameObject(from.name + "(Clone)") { tag = from.tag };
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (var component in from.components) {
                if (component is Transform) continue;
                var clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            return copy;
        }
    }

    public class GameObject : Object {
        /// <summary>
        /// The objects of the loaded level; a prefab is a GameObject taken out of it.
        /// </summary>
        public static List<GameObject> scene = new List<GameObject>();
        public string tag = "Untagged";
        public Transform transform;
        internal List<Component> components = new List<Component>();

        public GameObject(string name) {
            this.name = name;
            transform = AddComponent<Transform>();
            scene.Add(this);
        }

        public Rigidbody rigidbody => GetComponent<Rigidbody>();
        public Renderer renderer => GetComponent<Renderer>();

        public static GameObject Find(string name) => scene.Find(o => o.name == name);

        public static GameObject[] FindGameObjectsWithTag(string tag) => scene.FindAll(o => o.tag == tag).ToArray();

        public T AddComponent<T>() where T : Component, new() {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component => (T)components.Find(c => c is T);
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public Rigidbody rigidbody => gameObject.rigidbody;
        public Renderer renderer => gameObject.renderer;
        public GUIText guiText => GetComponent<GUIText>();

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component {
        internal bool started;
    }

    public class Transform : Component {
        public Vector3 position;
        public Quaternion rotation;
    }

    public class Rigidbody : Component {
        public Vector3 velocity;

        /// <summary>
        /// Mass 1, no rotation: the force of one step changes the velocity by force x 0.02.
        /// </summary>
        public void AddRelativeForce(Vector3 force) {
            for (int i = 0; i < 3; i++) velocity[i] += force[i] * Time.step;
        }
    }

    public class Renderer : Component {
        public Material material;
    }

    public class MeshRenderer : Renderer { }

    public class Material : Object { }

    /// <summary>
    /// An axis-aligned box centred on its object.
    /// </summary>
    public class BoxCollider : Component {
        public Vector3 size;
        public bool isTrigger;
        internal List<GameObject> touching = new List<GameObject>();
    }

    public class GUIText : Component {
        string shown;

        /// <summary>
        /// The stand-in's screen: a changed text is printed on standard output.
        /// </summary>
        public string text {
            get => shown;
            set { if (value != shown) Console.WriteLine(shown = value); }
        }
    }

    public class Collision {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
    }

    public struct RaycastHit {
        public Transform transform;
        public float distance;
    }

    public class WaitForSeconds {
        internal float seconds;

        public WaitForSeconds(float seconds) {
            this.seconds = seconds;
        }
    }

    public struct Quaternion { }

    public enum KeyCode { Space = 32 }

    public static class Mathf {
        public static float Abs(float f) => Math.Abs(f);
    }

    public static class Debug {
        public static void Log(object message) => Console.Error.WriteLine(message);
    }

    public struct Vector3 {
        public float x, y, z;

        public Vector3(float x, float y, float z) {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 left => new Vector3(-1, 0, 0);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 down => new Vector3(0, -1, 0);

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

        public static float Magnitude(Vector3 v) => (float)Math.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z);

        internal float this[int i] {
            get => i == 0 ? x : i == 1 ? y : z;
            set { if (i == 0) x = value; else if (i == 1) y = value; else z = value; }
        }

        public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
    }
}
