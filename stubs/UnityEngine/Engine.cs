// A stand-in for Unity's engine: objects, components, the frame loop and what the host drives.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// What the host needs and the engine has no API for: scene builders, the keys and mouse of the
    /// next frame, and Frame() to run one frame.
    /// </summary>
    public static class Engine
    {
        public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        public static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        public static Vector3 mouse = new Vector3(400, 300, 0);
        internal static List<GameObject> objects = new List<GameObject>();
        internal static HashSet<GameObject> destroyed = new HashSet<GameObject>();
        internal static List<(MonoBehaviour target, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static string activeScene, sceneToLoad;
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>
        /// Takes a built object and its children out of the scene, to be a template for Instantiate.
        /// </summary>
        public static GameObject Prefab(GameObject root)
        {
            foreach (var o in Tree(root))
            {
                objects.Remove(o);
            }
            return root;
        }

        public static void Frame()
        {
            Time.time += Time.deltaTime;
            Time.timeSinceLevelLoad += Time.deltaTime;
            Input.before = Input.now;
            Input.now = new HashSet<KeyCode>(keys);
            // Only Start, FixedUpdate, Update and LateUpdate are sent, with exactly one
            // FixedUpdate per frame; unlike Unity, Awake, OnEnable and OnDisable are never called
            // and the number of fixed steps per frame never varies.
            Run("Start");
            Run("FixedUpdate");
            Physics2D.Step();
            Run("Update");
            foreach (var i in invokes.Where(i => i.time <= Time.time).ToList())
            {
                invokes.Remove(i);
                Send(i.target, i.method, null);
            }
            Run("LateUpdate");
            foreach (var o in destroyed.SelectMany(Tree).ToList())
            {
                objects.Remove(o);
                o.destroyed = true;
            }
            destroyed.Clear();
            if (sceneToLoad != null)
            {
                foreach (var o in objects)
                {
                    o.destroyed = true;
                }
                objects = new List<GameObject>();
                invokes.Clear();
                activeScene = sceneToLoad;
                sceneToLoad = null;
                Time.timeSinceLevelLoad = 0;
                scenes[activeScene]();
            }
        }

        internal static IEnumerable<GameObject> Tree(GameObject o)
        {
            return new[] { o }.Concat(o.transform.children.SelectMany(c => Tree(c.gameObject)));
        }

        internal static List<T> Live<T>()
        {
            return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToList();
        }

        // Start runs once before a behaviour's first update; the other messages only after it.
        static void Run(string method)
        {
            foreach (var b in Live<MonoBehaviour>())
            {
                if (b.enabled && b.gameObject.activeInHierarchy && b.started != (method == "Start"))
                {
                    b.started = true;
                    Send(b, method, null);
                }
            }
        }

        internal static void Send(object target, string name, object arg)
        {
            var key = (target.GetType(), name);
            if (!methods.TryGetValue(key, out var m))
            {
                methods[key] = m = target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            m?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { arg }, null);
        }
    }

    public class Object
    {
        public string name;
        internal virtual bool Gone => false;

        // A destroyed object compares equal to null, as in the engine.
        static bool Dead(Object o) => (object)o == null || o.Gone;
        public static bool operator ==(Object a, Object b) => Dead(a) ? Dead(b) : (object)a == b;
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<object, object>();
            var copy = Copy(original, map);
            // Fields that point into the template are pointed at the copy.
            foreach (var c in map.Values.OfType<Component>())
            {
                for (var t = c.GetType(); t != null; t = t.BaseType)
                {
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.GetValue(c) is object v && map.TryGetValue(v, out var n))
                        {
                            f.SetValue(c, n);
                        }
                    }
                }
            }
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            // Each copy is logged with +, as Destroy logs with -, which Unity does not do.
            Console.WriteLine("+ " + copy.name + " " + position);
            return copy;
        }

        static GameObject Copy(GameObject o, Dictionary<object, object> map)
        {
            var c = new GameObject(o.name) { tag = o.tag, layer = o.layer, activeSelf = o.activeSelf };
            map[o] = c;
            c.components.Clear();
            foreach (var k in o.components)
            {
                // MemberwiseClone copies every field, private ones included, and shares any list
                // or array with the template; Unity's Instantiate copies serialized fields only
                // and gives the copy its own lists.
                var n = (Component)k.MemberwiseClone();
                n.gameObject = c;
                map[k] = n;
                c.components.Add(n);
            }
            c.transform = (Transform)map[o.transform];
            c.transform.children = new List<Transform>();
            foreach (var t in o.transform.children)
            {
                Copy(t.gameObject, map).transform.parent = c.transform;
            }
            return c;
        }

        public static void Destroy(GameObject obj)
        {
            if (Engine.destroyed.Add(obj))
            {
                Console.WriteLine("- " + obj.name);
            }
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf = true;
        public Transform transform;
        internal List<Component> components = new List<Component>();
        internal bool destroyed;
        internal override bool Gone => destroyed;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            // Only sets the flag; unlike Unity, no OnEnable or OnDisable is sent.
            activeSelf = value;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

        /// <summary>
        /// A tag no object has gives an empty array here, while Unity throws for a tag that is not
        /// defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject;
        internal override bool Gone => gameObject.destroyed;
        public Transform transform => gameObject.transform;

        public string tag
        {
            get => gameObject.tag;
            set => gameObject.tag = value;
        }

        public bool CompareTag(string tag) => gameObject.tag == tag;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add((this, methodName, Time.time + time));
        }

        public void CancelInvoke()
        {
            Engine.invokes.RemoveAll(i => (object)i.target == this);
        }
    }

    /// <summary>
    /// Position, rotation about z and scale, each relative to the parent.
    /// </summary>
    public class Transform : Component
    {
        public Vector3 localPosition;
        internal float localAngle;
        public Vector3 localScale = new Vector3(1, 1, 1);
        internal List<Transform> children = new List<Transform>();
        Transform parentTransform;

        // Setting the parent keeps the local values.
        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                // Unity's parent setter keeps the world position and changes the local values
                // instead.
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        internal Vector3 lossyScale => parent == null ? localScale : Scale(parent.lossyScale, localScale);
        float angle => parent == null ? localAngle : parent.angle + localAngle;

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + Turn(Scale(parent.lossyScale, localPosition), parent.angle);
            set
            {
                if (parent == null)
                {
                    localPosition = value;
                    return;
                }
                var v = Turn(value - parent.position, -parent.angle);
                var s = parent.lossyScale;
                localPosition = new Vector3(v.x / s.x, v.y / s.y, v.z / s.z);
            }
        }

        public Quaternion rotation
        {
            get => Quaternion.Euler(0, 0, angle);
            set => localAngle = value.angle - (parent == null ? 0 : parent.angle);
        }

        public Vector3 eulerAngles
        {
            get => new Vector3(0, 0, (angle % 360 + 360) % 360);
            // x and y are dropped, unlike Unity, which rotates about all three axes.
            set => rotation = Quaternion.Euler(value.x, value.y, value.z);
        }

        public Vector3 up => Turn(new Vector3(0, 1, 0), angle);

        public Transform GetChild(int index) => children[index];

        public void Rotate(float x, float y, float z)
        {
            // Only z is applied; Unity also rotates about x and y.
            localAngle += z;
        }

        public void Translate(Vector3 translation)
        {
            position += Turn(translation, angle);
        }

        internal static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        static Vector3 Turn(Vector3 v, float degrees)
        {
            double r = degrees * Math.PI / 180;
            return new Vector3((float)(v.x * Math.Cos(r) - v.y * Math.Sin(r)), (float)(v.x * Math.Sin(r) + v.y * Math.Cos(r)), v.z);
        }
    }
}
