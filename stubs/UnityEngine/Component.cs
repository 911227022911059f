// Stand-in for the Unity engine (UnityEngine): Component, Behaviour, MonoBehaviour (messages, coroutines).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Forwards lookups, name and tag to the GameObject; MonoBehaviour finds messages by
    /// reflection, taking the first method of that name with at most one parameter, sends Awake
    /// once and then OnEnable and OnDisable as activation changes, logs their exceptions and hands
    /// coroutines to EngineLoop.
    /// </summary>
    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get => go; internal set => go = value; }
        public Transform transform => go?.transform;
        public override string name { get => go != null ? go.name : base.name; set { if (go != null) go.name = value; else base.name = value; } }
        public string tag { get => go.tag; set => go.tag = value; }
        // Called once right after AddComponent attached it (stand-ins use it for their own setup).
        internal virtual void OnAttached() { }

        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;
        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (this is MonoBehaviour mb && !destroyed && go != null && go.activeInHierarchy)
                {
                    if (value) mb.Activate(); else mb.Disable();
                }
            }
        }
        public bool isActiveAndEnabled => enabledFlag && go != null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, live, started;

        // Awake once on the first activation, then OnEnable when enabled.
        internal void Activate()
        {
            if (!awoken) { awoken = true; SendMessageInternal("Awake"); }
            if (enabledFlag && !live && !destroyed && go.activeInHierarchy) { live = true; SendMessageInternal("OnEnable"); }
        }
        internal void Disable()
        {
            if (live) { live = false; SendMessageInternal("OnDisable"); }
        }
        // The object went inactive: OnDisable and its coroutines stop.
        internal void Deactivate()
        {
            Disable();
            EngineLoop.StopCoroutines(this, null);
        }

        static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (messageCache.TryGetValue((type, name), out var m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && !mi.IsAbstract && mi.GetParameters().Length <= 1) { m = mi; break; }
                if (m != null) break;
            }
            messageCache[(type, name)] = m;
            return m;
        }
        // Sends a message found by reflection; an exception is logged (as Unity does) and the loop goes on.
        internal bool SendMessageInternal(string name, params object[] args)
        {
            var m = FindMessage(GetType(), name);
            if (m == null) return false;
            object[] a = m.GetParameters().Length == 0 ? null : (args.Length > 0 ? args : new object[] { null });
            try
            {
                object r = m.Invoke(this, a);
                if (r is IEnumerator e && (name == "Start" || name.StartsWith("OnMouse"))) StartCoroutine(e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
            return true;
        }

        // ---- coroutines ----
                public Coroutine StartCoroutine(string methodName)
        {
            var m = FindMessage(GetType(), methodName);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            return StartCoroutine((IEnumerator)m.Invoke(this, null));
        }
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (go == null || destroyed || !go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineLoop.StartCoroutine(this, routine);
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
    }
}
