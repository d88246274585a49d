// Stand-in for the Unity engine: the frame loop that the host drives. One frame: time advances,
// due Invokes run, Start where due, Update, FixedUpdate and one physics step, LateUpdate,
// destroyed objects go, key edges clear.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(float due, MonoBehaviour behaviour, string method)> invokes = new List<(float, MonoBehaviour, string)>();
        private static readonly List<(float due, Object obj)> doomed = new List<(float, Object)>();
        private static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
        private static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
        private static bool inFrame;

        // the scene's top objects, for the host to find things by path
        public static List<GameObject> Roots => objects.Where(o => o.transform.parent is null).ToList();

        public static void Frame(float seconds)
        {
            inFrame = true;
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            foreach (var call in invokes.Where(i => i.due <= Time.time).OrderBy(i => i.due).ToList())
            {
                invokes.Remove(call);
                if (call.behaviour.Alive) Call(call.behaviour, call.method, null);
            }
            for (List<MonoBehaviour> due; (due = Running(false)).Count > 0;)
                foreach (MonoBehaviour b in due)
                    if (!b.started && b.Alive && b.isActiveAndEnabled)
                    {
                        b.started = true;
                        Call(b, "Start", null);
                    }
            foreach (MonoBehaviour b in Running(true))
                if (b.Alive && b.isActiveAndEnabled) Call(b, "Update", null);
            // FixedUpdate runs once a frame here, after Update and with the frame's deltaTime;
            // Unity runs it on a fixed timestep, zero or more times a frame, before Update, and
            // there Time.deltaTime gives fixedDeltaTime.
            foreach (MonoBehaviour b in Running(true))
                if (b.Alive && b.isActiveAndEnabled) Call(b, "FixedUpdate", null);
            Physics(Time.deltaTime);
            foreach (MonoBehaviour b in Running(true))
                if (b.Alive && b.isActiveAndEnabled) Call(b, "LateUpdate", null);
            foreach (var d in doomed.Where(d => d.due <= Time.time).ToList())
            {
                doomed.Remove(d);
                Remove(d.obj);
            }
            Input.EndFrame();
            inFrame = false;
        }

        // removes every object of the scene
        public static void Clear()
        {
            foreach (GameObject root in Roots) Remove(root);
            invokes.Clear();
            doomed.Clear();
            contacts.Clear();
            Input.Clear();
            Time.timeScale = 1;
        }

        // the components of a kind on the objects active in the scene
        private static List<T> Active<T>() => objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().ToList();

        private static List<MonoBehaviour> Running(bool started) => Active<MonoBehaviour>().Where(b => b.started == started && b.enabled).ToList();

        private static void Physics(float dt)
        {
            var colliders = Active<Collider>().Where(c => c.enabled).ToList();
            foreach (Rigidbody body in Active<Rigidbody>())
                body.Step(dt);
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                Collider a = colliders[i];
                if (a.GetComponent<Rigidbody>() == null) continue;
                for (int j = 0; j < colliders.Count; j++)
                {
                    Collider b = colliders[j];
                    if (i == j || j < i && b.GetComponent<Rigidbody>() != null || !a.Overlaps(b)) continue;
                    now.Add((a, b));
                    bool first = !contacts.Contains((a, b));
                    // Only trigger Enter and Stay and collision Enter are sent; Unity also sends
                    // OnTriggerExit, OnCollisionStay and OnCollisionExit, which this stub never
                    // does.
                    if (a.isTrigger || b.isTrigger)
                    {
                        if (first) Notify(a, b, "OnTriggerEnter", b, a);
                        Notify(a, b, "OnTriggerStay", b, a);
                    }
                    else if (first)
                        Notify(a, b, "OnCollisionEnter", new Collision { gameObject = b.gameObject }, new Collision { gameObject = a.gameObject });
                }
            }
            contacts = now;
        }

        private static void Notify(Collider a, Collider b, string message, object toA, object toB)
        {
            Tell(a.gameObject, message, toA);
            Tell(b.gameObject, message, toB);
        }

        private static void Tell(GameObject go, string message, object arg)
        {
            foreach (MonoBehaviour m in go.components.OfType<MonoBehaviour>().ToList())
                if (m.Alive) Call(m, message, arg);
        }

        internal static void Wake(Component c)
        {
            if (!(c is MonoBehaviour m) || !m.Alive) return;
            if (!m.awoken)
            {
                m.awoken = true;
                Call(m, "Awake", null);
            }
            if (m.enabled && m.Alive && m.gameObject.activeInHierarchy) Call(m, "OnEnable", null);
        }

        internal static void Sleep(Component c)
        {
            if (c is MonoBehaviour m && m.awoken && m.enabled) Call(m, "OnDisable", null);
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj is null || !obj.Alive) return;
            // Outside a frame, a destroy with no delay removes the object at once, while Unity
            // always delays destruction until after the current update loop.
            if (t <= 0 && !inFrame) Remove(obj);
            else doomed.Add((Time.time + t, obj));
        }

        private static void Remove(Object obj)
        {
            if (!obj.Alive) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) go.Activated(false);
                go.transform.parentTransform?.children.Remove(go.transform);
                Dispose(go);
            }
            else if (obj is Component c)
            {
                if (c.gameObject.activeInHierarchy) Sleep(c);
                if (c is MonoBehaviour m && m.awoken) Call(m, "OnDestroy", null);
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        private static void Dispose(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour m && m.awoken) Call(m, "OnDestroy", null);
            go.destroyed = true;
            objects.Remove(go);
            foreach (Transform child in go.transform.children.ToArray()) Dispose(child.gameObject);
        }

        // calls a script's method by name, with the argument or with none where it takes none
        internal static bool Call(MonoBehaviour target, string name, object arg)
        {
            if (!methods.TryGetValue((target.GetType(), name), out MethodInfo[] found))
            {
                var list = new List<MethodInfo>();
                for (Type t = target.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                    list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && m.GetParameters().Length <= 1));
                methods[(target.GetType(), name)] = found = list.ToArray();
            }
            MethodInfo method = found.FirstOrDefault(m => m.GetParameters().Length == 1 && arg != null && m.GetParameters()[0].ParameterType.IsInstanceOfType(arg))
                ?? found.FirstOrDefault(m => m.GetParameters().Length == 0) ?? found.FirstOrDefault();
            if (method == null) return false;
            object[] args = null;
            if (method.GetParameters().Length == 1)
            {
                Type p = method.GetParameters()[0].ParameterType;
                args = new[] { arg != null && p.IsInstanceOfType(arg) ? arg : p.IsValueType ? Activator.CreateInstance(p) : null };
            }
            method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            return true;
        }
    }
}
