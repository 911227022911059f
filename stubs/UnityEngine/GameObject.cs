// Stand-in for the Unity engine (UnityEngine): GameObject (active flags, components).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool dontDestroyOnLoad;
        bool active = true;

        public Transform transform { get; private set; }
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted, unlike Unity, which throws when the tag is not defined in the
        /// project.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = components.Any(t => typeof(RectTransform).IsAssignableFrom(t));
            Attach(rect ? new RectTransform() : new Transform());
            all.Add(this);
            foreach (var t in components)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }
        // Used by Instantiate: an empty object whose components are filled in by the cloner.
        internal GameObject(string name, Transform transform)
        {
            this.name = name;
            Attach(transform);
            all.Add(this);
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            if (c is Transform t) transform = t;
            components.Add(c);
            if (c is MonoBehaviour mb) EngineLoop.behaviours.Add(mb);
        }

        // ---- active state ----
        public bool activeSelf => active;
        internal void SetActiveSilently(bool value) => active = value;
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parentT)
                    if (!t.gameObject.active) return false;
                // A destroyed object gives false here, unlike Unity, which throws a
                // MissingReferenceException when a destroyed GameObject is accessed.
                return !destroyed;
            }
        }
        public void SetActive(bool value)
        {
            // Calling this on a destroyed object is silently ignored, unlike Unity, which throws a
            // MissingReferenceException.
            if (active == value || destroyed) return;
            var before = Snapshot();
            active = value;
            ApplyTransitions(before);
        }

        // Records activeInHierarchy of the subtree so the changes can be sent after a change.
        internal List<KeyValuePair<GameObject, bool>> Snapshot()
        {
            var list = new List<KeyValuePair<GameObject, bool>>();
            foreach (var t in transform.Subtree()) list.Add(new KeyValuePair<GameObject, bool>(t.gameObject, t.gameObject.activeInHierarchy));
            return list;
        }
        internal static void ApplyTransitions(List<KeyValuePair<GameObject, bool>> before)
        {
            foreach (var kv in before)
            {
                var go = kv.Key;
                if (go.destroyed) continue;
                bool now = go.activeInHierarchy;
                if (now && !kv.Value) go.ActivateComponents();
                else if (!now && kv.Value) go.DeactivateComponents();
            }
        }
        internal void ActivateComponents()
        {
            foreach (var c in components.ToArray())
            {
                if (!activeInHierarchy) return;
                if (c is MonoBehaviour mb && !mb.destroyed) mb.Activate();
            }
        }
        internal void DeactivateComponents()
        {
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) mb.Deactivate();
        }
        // After Instantiate: Awake/OnEnable for every active object of the new tree.
        internal void ActivateTree()
        {
            foreach (var t in transform.Subtree())
                if (!t.gameObject.destroyed && t.gameObject.activeInHierarchy) t.gameObject.ActivateComponents();
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && GetComponent(req) == null) AddComponent(req);
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(transform is RectTransform)) ReplaceTransform(new RectTransform());
                return transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            c.OnAttached();
            if (c is MonoBehaviour mb && activeInHierarchy) mb.Activate();
            return c;
        }
        void ReplaceTransform(Transform nt)
        {
            var old = transform;
            nt.CopyFrom(old);
            int i = components.IndexOf(old);
            components[i] = nt;
            nt.gameObject = this;
            transform = nt;
            if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = nt;
            foreach (var ch in old.children) ch.parentT = nt;
            old.destroyed = true;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => InChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        internal IEnumerable<Component> InChildren(Type type, bool includeInactive)
        {
            foreach (var t in transform.Subtree())
            {
                var go = t.gameObject;
                if (!includeInactive && !go.activeInHierarchy) continue;
                foreach (var c in go.components.ToArray()) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }
        // Searches this object and its parents, active ones only.
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parentT)
                if (t.gameObject.activeInHierarchy)
                    foreach (var c in t.gameObject.components) if (!c.destroyed && c is T x) return x;
            return default;
        }
    }
}
