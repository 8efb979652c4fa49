// Stand-in for Unity's GameObject: components, active hierarchy, layer and tag, Find, messages and the Unity 4 shortcuts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool m_Active = true, keep, prefab;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Runtime.objects.Add(this);
            transform = (Transform)Attach(new Transform());
            foreach (var t in components) AddComponent(t);
        }

        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any int is accepted as a layer here; Unity allows only layers 0 to 31 and logs an error
        /// for any other value.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string can be set as the tag here; Unity throws when the tag being set is not one
        /// defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool isStatic { get; set; }
        public bool activeSelf { get { return m_Active; } }
        public bool activeInHierarchy { get { return m_Active && !destroyed && (transform.m_Parent != null ? transform.m_Parent.gameObject.activeInHierarchy : !prefab); } }
        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            m_Active = value;
            Runtime.Wake(this);
        }
        public bool CompareTag(string tag) { return this.tag == tag; }

        internal Component Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour b) Runtime.behaviours.Add(b);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (t != null && !t.IsAbstract && GetComponent(t) == null) AddComponent(t);
            var c = Attach((Component)Activator.CreateInstance(componentType, true));
            FillSerialized(c);
            if (c is MonoBehaviour b && Runtime.suspend == 0) b.Sync();
            return c;
        }

        IEnumerable<GameObject> Tree(bool inactive)
        {
            if (!inactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var t in transform.children.ToArray())
                foreach (var g in t.gameObject.Tree(inactive)) yield return g;
        }
        IEnumerable<Component> Below(bool inactive) { return Tree(inactive).SelectMany(g => g.components); }
        IEnumerable<Component> Above()
        {
            for (var t = transform; t != null; t = t.m_Parent)
                if (t.gameObject.activeInHierarchy) foreach (var c in t.gameObject.components) yield return c;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
        public Component GetComponent(string type) { return components.FirstOrDefault(c => c.GetType().Name == type); }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
        public Component[] GetComponents(Type type) { return components.Where(type.IsInstanceOfType).ToArray(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return Below(includeInactive).OfType<T>().FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return Below(includeInactive).OfType<T>().ToArray(); }
        public T GetComponentInParent<T>() { return Above().OfType<T>().FirstOrDefault(); }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { Runtime.Send(new[] { this }, methodName, value, options); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        // Active objects only; a path with '/' walks the hierarchy (a leading '/' starts at a root).
        public static GameObject Find(string name)
        {
            int i = name.Length > 1 ? name.IndexOf('/', 1) : -1;
            string first = i < 0 ? name.TrimStart('/') : name.Substring(0, i).TrimStart('/'), rest = i < 0 ? "" : name.Substring(i + 1);
            foreach (var g in Runtime.objects.ToArray())
            {
                if (!g.activeInHierarchy || g.name != first || name.StartsWith("/") && g.transform.m_Parent != null) continue;
                var t = rest.Length == 0 ? g.transform : g.transform.Find(rest);
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
    }
}
