// Stand-in for the Unity engine: a GameObject holds components and children, is active or not,
// and passes messages to the scripts on it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool active;
        public string tag = "Untagged";

        public Transform transform { get; private set; }

        public GameObject gameObject => this;

        public GameObject(string name, params Type[] components) : this(name, true, typeof(Transform))
        {
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool active, Type transformType)
        {
            this.name = name;
            this.active = active;
            transform = (Transform)Attach((Component)Activator.CreateInstance(transformType, true));
            Engine.objects.Add(this);
        }

        internal Component Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public bool activeSelf => active;

        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy) Activated(!was);
        }

        internal void Activated(bool nowActive)
        {
            foreach (Component c in components.ToArray())
                if (nowActive) Engine.Wake(c); else Engine.Sleep(c);
            foreach (Transform child in transform.children.ToArray())
                if (child.gameObject.activeSelf) child.gameObject.Activated(nowActive);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            if (c is Transform t)
            {
                t.gameObject = this;
                t.Adopt(transform);
                components[0] = transform = t;
                return t;
            }
            Attach(c);
            if (activeInHierarchy) Engine.Wake(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T found && c.Alive) return found;
            return default;
        }

        public T[] GetComponents<T>() => components.Where(c => c.Alive).OfType<T>().ToArray();

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; !(t is null); t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        private IEnumerable<GameObject> Descendants()
        {
            yield return this;
            foreach (Transform child in transform.children.ToArray())
                if (child.gameObject.activeInHierarchy)
                    foreach (GameObject g in child.gameObject.Descendants()) yield return g;
        }

        private IEnumerable<GameObject> Ancestors()
        {
            for (Transform t = transform; !(t is null); t = t.parent) yield return t.gameObject;
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => Message(new[] { this }, methodName, value, options);

        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => Message(Descendants(), methodName, value, options);

        public void BroadcastMessage(string methodName, SendMessageOptions options) => Message(Descendants(), methodName, null, options);

        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => Message(Ancestors(), methodName, value, options);

        /// <summary>
        /// Messages here reach scripts on inactive objects: the object itself and its ancestors
        /// even when inactive, but for a broadcast only active children. Unity sends no message to
        /// an inactive object.
        /// </summary>
        private static void Message(IEnumerable<GameObject> targets, string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (GameObject go in targets.ToList())
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour m && m.Alive && Engine.Call(m, methodName, value)) received = true;
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }
}
