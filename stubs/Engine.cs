// A plain stand-in for the Unity engine, written from what the game's scripts call: objects,
// components, messages, coroutines, prefabs, scenes and the frame loop. It is not the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // Unity's null: a destroyed object equals null and tests false.
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => base.Equals(o);
        public override int GetHashCode() => base.GetHashCode();
        internal Object Copy() => (Object)MemberwiseClone();

        /// <summary>
        /// Only GameObjects can be copied here: the cast throws for a component, while Unity's
        /// Instantiate also clones components.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object => (T)(Object)Engine.Clone((GameObject)(Object)original);

        /// <summary>
        /// Destroy acts at once here, whereas Unity waits until the end of the current frame.
        /// </summary>
        public static void Destroy(Object o)
        {
            if (o is GameObject g) Engine.Destroy(g);
            else if (o is Component c) { c.gameObject.components.Remove(c); c.destroyed = true; }
        }

        public static T[] FindObjectsOfType<T>() where T : Object => Engine.Live().OfType<T>().ToArray();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, isPrefab;
        public Transform transform { get; }

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.scene.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !isPrefab && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            active = value;
            Engine.Awake(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            Engine.Awake(this);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        internal bool awoken, started;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.components.OfType<T>().ToArray();
        /// <summary>
        /// Inactive children are included here, while Unity's GetComponentsInChildren skips them by
        /// default.
        /// </summary>
        public T[] GetComponentsInChildren<T>() => Engine.Tree(gameObject).SelectMany(g => g.components.OfType<T>()).ToArray();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { routine = routine, owner = this };
            Engine.Step(c);
            return c;
        }

        public void StopCoroutine(Coroutine routine) => Engine.coroutines.Remove(routine);
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal int frame;
        internal float until;
    }

    public class WaitForFixedUpdate { }
    public class WaitForEndOfFrame { }
    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>Position, scale and a rotation about z, relative to the parent.</summary>
    public class Transform : Component
    {
        private Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        internal float angle;
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get => _parent;
            set { _parent?.children.Remove(this); _parent = value; value?.children.Add(this); }
        }

        public Vector3 lossyScale => _parent is null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);
        private float worldAngle => (_parent is null ? 0 : _parent.worldAngle) + angle;

        /// <summary>
        /// Only a rotation about z is kept here: x and y are dropped on set and read back as 0,
        /// unlike Unity's full rotation.
        /// </summary>
        public Vector3 eulerAngles
        {
            get => new Vector3(0, 0, worldAngle);
            set => angle = value.z - (_parent is null ? 0 : _parent.worldAngle);
        }

        public Vector3 position
        {
            get => _parent is null ? localPosition : (Vector3)(_parent.localToWorldMatrix * new Vector4(localPosition.x, localPosition.y, localPosition.z, 1));
            set
            {
                if (_parent is null) { localPosition = value; return; }
                var d = value - _parent.position;
                var a = -_parent.worldAngle * Mathf.Deg2Rad;
                var s = _parent.lossyScale;
                localPosition = new Vector3((d.x * MathF.Cos(a) - d.y * MathF.Sin(a)) / s.x, (d.x * MathF.Sin(a) + d.y * MathF.Cos(a)) / s.y, d.z / s.z);
            }
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                var s = lossyScale;
                var a = worldAngle * Mathf.Deg2Rad;
                var p = position;
                return new Matrix4x4(new Vector4(MathF.Cos(a) * s.x, MathF.Sin(a) * s.x, 0, 0), new Vector4(-MathF.Sin(a) * s.y, MathF.Cos(a) * s.y, 0, 0),
                    new Vector4(0, 0, s.z, 0), new Vector4(p.x, p.y, p.z, 1));
            }
        }

        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                t = t?.children.FirstOrDefault(c => c.gameObject.name == part);
            }
            return t;
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        /// <summary>For the host: keeps an inactive object built as a prefab under a path, out of the scene.</summary>
        public static void Register(string path, GameObject prefab)
        {
            foreach (var g in Engine.Tree(prefab))
            {
                g.isPrefab = true;
                Engine.scene.Remove(g);
            }
            prefab.active = true;
            prefabs[path] = prefab;
        }

        /// <summary>A registered prefab, or Assets/Resources/path.txt as a TextAsset.</summary>
        public static T Load<T>(string path) where T : Object
        {
            // Only prefabs registered by the host are found, and text only from a .txt file at
            // that path, whereas Unity loads any asset type under a Resources folder.
            if (typeof(T) != typeof(TextAsset)) return prefabs.TryGetValue(path, out var prefab) ? prefab as T : null;
            var file = Path.Combine(Application.dataPath, "Resources", path + ".txt");
            return File.Exists(file) ? new TextAsset { text = File.ReadAllText(file) } as T : null;
        }
    }

    /// <summary>The host's side: one call runs one frame of the open scene.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private static int frame;

        /// <summary>
        /// Each frame here runs FixedUpdate and one physics step exactly once and advances
        /// Time.time by the fixed 0.02 s. Unity may run several fixed steps or none in a frame and
        /// advances time by the real frame length.
        /// </summary>
        public static void RunFrame()
        {
            frame++;
            GL.vertices.Clear();
            Gizmos.vertices.Clear();
            Call("FixedUpdate");
            Physics2D.Simulate();
            Resume(wait => wait is WaitForFixedUpdate);
            Call("Update");
            Resume(wait => wait == null || wait is WaitForSeconds);
            Call("LateUpdate");
            foreach (var b in Behaviours().Where(b => b.GetComponent<Camera>())) Send(b, "OnPostRender");
            Resume(wait => wait is WaitForEndOfFrame);
            Time.time += Time.fixedDeltaTime;
        }

        internal static IEnumerable<GameObject> Tree(GameObject g) => new[] { g }.Concat(g.transform.children.SelectMany(c => Tree(c.gameObject)));
        internal static List<Component> Live() => scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components).ToList();
        private static List<MonoBehaviour> Behaviours() => Live().OfType<MonoBehaviour>().Where(b => b.enabled).ToList();
        private static bool Alive(MonoBehaviour b) => b && b.enabled && b.gameObject.activeInHierarchy;

        /// <summary>Calls a message method by name, private ones included, the most derived declaration winning.</summary>
        internal static void Send(MonoBehaviour b, string message, params object[] args)
        {
            if (!messages.TryGetValue((b.GetType(), message), out var method))
            {
                for (var t = b.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                messages[(b.GetType(), message)] = method;
            }
            method?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        private static void Call(string message)
        {
            foreach (var b in Behaviours().Where(b => !b.started))
            {
                if (!Alive(b) || b.started) continue;
                b.started = true;
                Send(b, "Start");
            }
            foreach (var b in Behaviours().Where(b => b.started))
            {
                if (Alive(b)) Send(b, message);
            }
        }

        internal static void Awake(GameObject g)
        {
            foreach (var b in Tree(g).SelectMany(o => o.components).OfType<MonoBehaviour>().ToList())
            {
                if (b.awoken || !b.gameObject.activeInHierarchy) continue;
                b.awoken = true;
                Send(b, "Awake");
            }
        }

        internal static void Step(Coroutine c)
        {
            if (c.routine.MoveNext())
            {
                c.frame = frame;
                c.until = Time.time + ((c.routine.Current as WaitForSeconds)?.seconds ?? 0);
                if (!coroutines.Contains(c)) coroutines.Add(c);
            }
            else coroutines.Remove(c);
        }

        private static void Resume(Func<object, bool> waitsFor)
        {
            foreach (var c in coroutines.ToList())
            {
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) coroutines.Remove(c);
                else if (coroutines.Contains(c) && c.frame < frame && Time.time >= c.until && waitsFor(c.routine.Current)) Step(c);
            }
        }

        /// <summary>Copies an object with its children and components; references inside the copy point to the copy.</summary>
        internal static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            var copy = Copy(original, null, map);
            foreach (var c in map.Values.OfType<Component>().Where(c => !(c is Transform)).ToList()) Remap(c, map);
            Awake(copy);
            return copy;
        }

        private static GameObject Copy(GameObject g, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(g.name) { active = g.active };
            copy.transform.parent = parent;
            copy.transform.localPosition = g.transform.localPosition;
            copy.transform.localScale = g.transform.localScale;
            copy.transform.angle = g.transform.angle;
            map[g] = copy;
            map[g.transform] = copy.transform;
            foreach (var c in g.components.Where(c => !(c is Transform)))
            {
                var k = (Component)c.Copy();
                k.gameObject = copy;
                copy.components.Add(k);
                map[c] = k;
            }
            foreach (var child in g.transform.children) Copy(child.gameObject, copy.transform, map);
            return copy;
        }

        private static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (var t = c.GetType(); t != typeof(Object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    var v = f.GetValue(c);
                    if (v is Object o && map.TryGetValue(o, out var mapped)) f.SetValue(c, mapped);
                    else if (v is IList list && !(v is Array))
                    {
                        var copy = (IList)Activator.CreateInstance(v.GetType());
                        foreach (var e in list) copy.Add(e is Object eo && map.TryGetValue(eo, out var em) ? em : e);
                        f.SetValue(c, copy);
                    }
                }
            }
        }

        internal static void Destroy(GameObject g)
        {
            if (g.destroyed) return;
            foreach (var b in g.components.OfType<MonoBehaviour>().Where(b => b.awoken).ToList()) Send(b, "OnDestroy");
            g.destroyed = true;
            foreach (var c in g.components) c.destroyed = true;
            foreach (var child in g.transform.children.ToList()) Destroy(child.gameObject);
            g.transform.parent = null;
            scene.Remove(g);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        private static Scene active;

        public static Scene GetActiveScene() => active;

        /// <summary>Destroys the objects of the open scene and makes the named scene the active one.</summary>
        public static void LoadScene(string sceneName)
        {
            // Unity loads the scene at the start of the next frame and fills it from the scene
            // asset. Here the old root objects are destroyed at once and nothing is loaded, so the
            // host builds the scene's objects itself.
            foreach (var g in Engine.scene.Where(g => g.transform.parent is null).ToList()) Object.Destroy(g);
            active.name = sceneName;
        }
    }
}
