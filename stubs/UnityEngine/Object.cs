// Stand-in for the Unity engine (UnityEngine): Object (destroyed == null), Instantiate, Destroy.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        int id = ++nextId;
        internal bool destroyed;
        string objName = "";

        public virtual string name { get => objName; set => objName = value; }
        public override string ToString() => IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : (other == null && destroyed);
        public override int GetHashCode() => id;

        // ---- destruction ----
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            EngineLoop.ScheduleDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) return;
            EngineLoop.DestroyNow(obj);
        }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // A child object marks its whole root here. Unity only warns when DontDestroyOnLoad is
            // given a non-root object.
            if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        // ---- lookup ----
        public static T[] FindObjectsOfType<T>() where T : Object => (T[])FindAll(typeof(T), false);
        // Arrays are created with the element type asked for, so `as Button[]` works on the result.
        internal static Object[] FindAll(Type type, bool includeInactive)
        {
            var list = new List<Object>();
            foreach (var go in GameObject.all.ToArray())
            {
                if (go.destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(go)) list.Add(go);
                foreach (var c in go.components)
                    if (type.IsInstanceOfType(c) && !c.destroyed) list.Add(c);
            }
            var arr = (Object[])Array.CreateInstance(type, list.Count);
            list.CopyTo(arr);
            return arr;
        }

        // ---- instantiate ----
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone(original, parent, true, position, rotation);

        static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                // A plain asset is copied with MemberwiseClone, so its lists and other reference
                // fields stay shared with the original. Unity's Instantiate copies the serialized
                // data instead.
                var copy = (Object)original.MemberwiseClone();
                copy.id = ++nextId;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject clone = Cloner.CloneTree(srcGo, map);
            clone.name = srcGo.name + "(Clone)";
            Transform t = clone.transform, st = srcGo.transform;
            bool active = clone.activeSelf;
            clone.SetActiveSilently(false);
            if (parent != null)
            {
                if (pos.HasValue) { t.SetParent(parent, false); t.position = pos.Value; t.rotation = rot.Value; }
                else if (worldStays) { t.SetParent(parent, false); t.position = st.position; t.rotation = st.rotation; }
                else t.SetParent(parent, false);
            }
            else
            {
                if (pos.HasValue) { t.localPosition = pos.Value; t.localRotation = rot.Value; }
                else { t.localPosition = st.position; t.localRotation = st.rotation; }
            }
            clone.SetActiveSilently(active);
            Cloner.CopyAllFields(map);
            clone.ActivateTree();
            return original is GameObject ? clone : map[original];
        }
    }
}
