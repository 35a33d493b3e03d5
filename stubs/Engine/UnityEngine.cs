// Stand-in for the Unity engine (UnityEngine), which is not rebuilt: the members that the game's
// scripts call, and a player loop of its own (PlayerLoop) that sends their messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags { None = 0, NotEditable = 1 }

    public class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    public class ExecuteInEditMode : Attribute { }

    public class Object
    {
        public string name;
        public HideFlags hideFlags;

        internal Object Copy() => (Object)MemberwiseClone();

        /// <summary>
        /// Only a GameObject is copied here and any other object throws, while Unity also copies a
        /// component with its object and returns the copy's component.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object => (T)(Object)PlayerLoop.Clone(original as GameObject, null, default);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)(Object)PlayerLoop.Clone(original as GameObject, position, rotation);

        /// <summary>Destroys a GameObject at the end of the frame, or after the delay.</summary>
        public static void Destroy(Object obj, float t = 0) => PlayerLoop.destroys.Add((obj as GameObject, Time.time + t));
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool destroyed;
        public bool activeSelf { get; internal set; } = true;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            PlayerLoop.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            if (activeInHierarchy) PlayerLoop.Enable(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>Sends OnEnable or OnDisable to this object and its children when that changes them.</summary>
        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            activeSelf = value;
            if (was != activeInHierarchy) PlayerLoop.Activate(this, !was);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public void StartCoroutine(string methodName) => StartCoroutine((IEnumerator)PlayerLoop.Method(GetType(), methodName).Invoke(this, null));

        public void StartCoroutine(IEnumerator routine) => PlayerLoop.Start(this, routine);
    }

    public class ScriptableObject : Object { }

    public class WaitForSeconds
    {
        public readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>Positions are kept relative to the parent; rotations are not.</summary>
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition;
        public Quaternion rotation = Quaternion.identity;

        public Vector3 position
        {
            // Position is the parent's position plus the local one, ignoring the parent's rotation
            // and scale, unlike Unity, where both turn and scale a child's position.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value.x, value.y, value.z);
        }

        /// <summary>
        /// Only direct children with exactly that name are found; Unity's Find also takes paths
        /// such as "a/b".
        /// </summary>
        public Transform Find(string n) => children.FirstOrDefault(c => c.gameObject.name == n);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 world = position;
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
            if (worldPositionStays) position = world;
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    /// <summary>
    /// The player loop: Frame runs one frame of 0.02 s (Start, FixedUpdate, Update, coroutines,
    /// delayed Destroys); Quit sends OnApplicationQuit. An exception in a message is written out and
    /// the frame goes on.
    /// </summary>
    public static class PlayerLoop
    {
        public static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(GameObject target, float at)> destroys = new List<(GameObject, float)>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        public static int frame;

        // Exceptions on other threads, such as the socket's callbacks, are written out, as in the engine.
        static PlayerLoop() => System.Runtime.ExceptionServices.ExceptionHandling.SetUnhandledExceptionHandler(e =>
        {
            Console.WriteLine(e);
            return true;
        });

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public float wake;
            public int frame;
        }

        public static void Frame()
        {
            frame++;
            List<MonoBehaviour> live = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour b in live.Where(b => !b.started && b.gameObject.activeInHierarchy))
            {
                b.started = true;
                Send(b, "Start");
            }
            // FixedUpdate runs exactly once a frame here, unlike Unity, where it runs once for
            // each fixed step that has passed, possibly none.
            foreach (string message in new[] { "FixedUpdate", "Update" })
                foreach (MonoBehaviour b in live.Where(b => b.gameObject.activeInHierarchy))
                    Send(b, message);
            foreach (Routine r in routines.ToList())
                if (r.frame < frame && Time.time >= r.wake && !Step(r))
                    routines.Remove(r);
            foreach (var d in destroys.Where(d => d.at <= Time.time).ToList())
            {
                destroys.Remove(d);
                Kill(d.target);
            }
        }

        public static void Quit()
        {
            foreach (GameObject o in objects.Where(o => o.activeInHierarchy).ToList())
                foreach (MonoBehaviour b in o.components.OfType<MonoBehaviour>())
                    Send(b, "OnApplicationQuit");
        }

        /// <summary>Forgets every object, routine and pending Destroy, and sets the clock to 0.</summary>
        public static void Reset()
        {
            objects.Clear();
            routines.Clear();
            destroys.Clear();
            frame = 0;
        }

        internal static MethodInfo Method(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out MethodInfo m))
                methods[(type, name)] = m = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return m;
        }

        static void Send(MonoBehaviour b, string message)
        {
            try
            {
                Method(b.GetType(), message)?.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException);
            }
        }

        internal static void Enable(Component c)
        {
            if (!(c is MonoBehaviour b)) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            Send(b, "OnEnable");
        }

        internal static void Activate(GameObject o, bool on)
        {
            foreach (Component c in o.components.ToList())
                if (on) Enable(c);
                else if (c is MonoBehaviour b)
                {
                    routines.RemoveAll(r => r.owner == b);
                    Send(b, "OnDisable");
                }
            foreach (Transform t in o.transform)
                if (t.gameObject.activeSelf) Activate(t.gameObject, on);
        }

        static void Kill(GameObject o)
        {
            if (o.destroyed) return;
            if (o.activeInHierarchy) Activate(o, false);
            o.transform.SetParent(null, true);
            foreach (Transform t in o.transform) Kill(t.gameObject);
            o.destroyed = true;
            objects.Remove(o);
        }

        internal static void Start(MonoBehaviour owner, IEnumerator body)
        {
            Routine r = new Routine { owner = owner, body = body };
            if (Step(r)) routines.Add(r);
        }

        static bool Step(Routine r)
        {
            try
            {
                if (!r.body.MoveNext()) return false;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return false;
            }
            r.frame = frame;
            r.wake = r.body.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
            return true;
        }

        /// <summary>
        /// Copies a GameObject with its components and children; fields that pointed inside the
        /// original point at the copy's own objects. Awake and OnEnable follow when the copy is active.
        /// </summary>
        internal static GameObject Clone(GameObject original, Vector3? position, Quaternion rotation)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = Copy(original, null, map);
            copy.name += "(Clone)";
            if (position != null)
            {
                copy.transform.position = position.Value;
                copy.transform.rotation = rotation;
            }
            foreach (Component c in map.Values.OfType<Component>())
                for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.GetValue(c) is Object o && map.TryGetValue(o, out Object mapped))
                            f.SetValue(c, mapped);
            if (copy.activeInHierarchy) Activate(copy, true);
            return copy;
        }

        static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name) { activeSelf = source.activeSelf, hideFlags = source.hideFlags };
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.rotation = source.transform.rotation;
            copy.transform.SetParent(parent, false);
            foreach (Component c in source.components.Skip(1))
            {
                Component k = (Component)c.Copy();
                k.gameObject = copy;
                copy.components.Add(k);
                map[c] = k;
            }
            foreach (Transform child in source.transform)
                Copy(child.gameObject, copy.transform, map);
            return copy;
        }
    }

    public static class Time
    {
        /// <summary>
        /// A fixed 0.02 s, unlike Unity, where deltaTime is the measured length of the last frame;
        /// so Time.time here counts frames, not real time.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float time => PlayerLoop.frame * deltaTime;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) => random.Next(min, max);
    }

    /// <summary>Kept in playerprefs.txt in the working folder, a key and a value a line.</summary>
    public static class PlayerPrefs
    {
        const string file = "playerprefs.txt";
        static Dictionary<string, string> values;

        static Dictionary<string, string> Values => values ??= File.Exists(file)
            ? File.ReadAllLines(file).Select(l => l.Split('\t', 2)).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();

        public static int GetInt(string key) => Values.TryGetValue(key, out string v) ? int.Parse(v) : 0;
        public static void SetInt(string key, int value) => SetString(key, value.ToString());
        public static string GetString(string key) => Values.TryGetValue(key, out string v) ? v : "";

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            File.WriteAllLines(file, Values.Select(p => p.Key + "\t" + p.Value));
        }

        public static void DeleteAll()
        {
            Values.Clear();
            File.Delete(file);
        }
    }

    public class Sprite : Object { }
    public class AudioClip : Object { }
    public class Mesh : Object { }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        Material own;
        /// <summary>The renderer's own copy, made at the first read.</summary>
        public Material material => own ??= new Material();
    }

    public class Animator : Behaviour
    {
        Dictionary<string, float> values;
        public Dictionary<string, float> parameters => values ??= new Dictionary<string, float>();
        /// <summary>
        /// Any name is stored, unlike Unity, where a parameter the controller does not define is
        /// left unset with a warning.
        /// </summary>
        public void SetBool(string name, bool value) => parameters[name] = value ? 1 : 0;
        public bool GetBool(string name) => parameters.TryGetValue(name, out float v) && v != 0;
        public void SetFloat(string name, float value) => parameters[name] = value;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        bool paused;
        /// <summary>
        /// Nothing plays here: isPlaying stays true until Stop or Pause, even with no clip, unlike
        /// Unity, where it turns false when the clip ends or when there is no clip to play.
        /// </summary>
        public bool isPlaying { get; private set; }

        public void Play() => (isPlaying, paused) = (true, false);
        public void Stop() => (isPlaying, paused) = (false, false);
        public void Pause() => (isPlaying, paused) = (false, isPlaying || paused);
        public void UnPause() => (isPlaying, paused) = (isPlaying || paused, false);
    }

    public class Rigidbody2D : Component
    {
        public float gravityScale = 1;
    }
}
