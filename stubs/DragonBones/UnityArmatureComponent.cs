// Stand-in for the DragonBones runtime (DragonBones, Unity): the armature component. No renderer;
// the armature named by armatureName is built from the placeholder data (Resources/DragonBones/
// armatures.json) on first use of armature/animation or in Start, and plays on the frame loop.
using System.Collections.Generic;
using UnityEngine;

namespace DragonBones
{
    public class UnityArmatureComponent : MonoBehaviour, IArmatureProxy
    {
        /// <summary>The armature to build, as a prefab sets it.</summary>
        public string armatureName;
        /// <summary>Played (with the data's play times) when the armature is built, if set.</summary>
        public string animationName;

        Armature _armature;
        bool _missing;
        readonly Dictionary<string, ListenerDelegate<EventObject>> _listeners = new Dictionary<string, ListenerDelegate<EventObject>>();

        public Armature armature { get { Build(); return _armature; } }
        public Animation animation { get { Build(); return _armature != null ? _armature.animation : null; } }

        void Start()
        {
            Build();
        }

        /// <summary>Builds the armature named by armatureName once (null with an error log when the data lacks it).</summary>
        void Build()
        {
            if (_armature != null || _missing || string.IsNullOrEmpty(armatureName)) return;
            var a = Armature.Create(armatureName);
            if (a == null)
            {
                Debug.LogError("DragonBones: no armature data named " + armatureName);
                _missing = true;
                return;
            }
            DBInit(a);
            if (!string.IsNullOrEmpty(animationName)) _armature.animation.Play(animationName);
        }

        public void DBInit(Armature armature)
        {
            _armature = armature;
            armature.proxy = this;
            WorldClock.clock.Add(armature);
        }

        public void DBClear()
        {
            if (_armature != null) WorldClock.clock.Remove(_armature);
            _armature = null;
        }

        public void DBUpdate() { }

        public void Dispose(bool disposeProxy)
        {
            DBClear();
            if (disposeProxy) Destroy(gameObject);
        }

        public bool HasDBEventListener(string type)
        {
            return _listeners.ContainsKey(type);
        }

        public void DispatchDBEvent(string type, EventObject eventObject)
        {
            ListenerDelegate<EventObject> l;
            if (_listeners.TryGetValue(type, out l)) l(type, eventObject);
        }

        public void AddDBEventListener(string type, ListenerDelegate<EventObject> listener)
        {
            ListenerDelegate<EventObject> l;
            _listeners.TryGetValue(type, out l);
            _listeners[type] = l + listener;
        }

        public void RemoveDBEventListener(string type, ListenerDelegate<EventObject> listener)
        {
            ListenerDelegate<EventObject> l;
            if (!_listeners.TryGetValue(type, out l)) return;
            l -= listener;
            if (l == null) _listeners.Remove(type); else _listeners[type] = l;
        }
    }
}
