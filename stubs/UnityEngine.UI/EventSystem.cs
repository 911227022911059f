// Stand-in for Unity's event system (UnityEngine.EventSystems): EventSystem, input modules and pointer data.
// The module tracks each pointer (the mouse, or every touch) and which UI graphic it is over; it
// sends no pointer events of its own.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        /// <summary>
        /// The event system is dropped in this stub, whereas Unity's BaseEventData keeps it to
        /// answer currentInputModule and selectedObject.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public int pointerId { get; set; }
        /// <summary>The topmost raycast-target graphic's object under the pointer, or null.</summary>
        public GameObject pointerEnter { get; set; }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> m_EventSystems = new List<EventSystem>();

        static EventSystem()
        {
            EngineLoop.onReset += () => m_EventSystems.Clear();
        }

        [System.NonSerialized] BaseInputModule m_CurrentInputModule;

        public static EventSystem current { get { return m_EventSystems.Count > 0 ? m_EventSystems[0] : null; } }

        /// <summary>The first enabled input module on this object.</summary>
        public BaseInputModule currentInputModule
        {
            get
            {
                if (m_CurrentInputModule == null || !m_CurrentInputModule.IsActive())
                {
                    m_CurrentInputModule = null;
                    foreach (var m in GetComponents<BaseInputModule>())
                        if (m.IsActive()) { m_CurrentInputModule = m; break; }
                }
                return m_CurrentInputModule;
            }
        }

        public bool IsPointerOverGameObject() { return IsPointerOverGameObject(PointerInputModule.kMouseLeftId); }

        public bool IsPointerOverGameObject(int pointerId)
        {
            var m = currentInputModule;
            return m != null && m.IsPointerOverGameObject(pointerId);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            m_EventSystems.Add(this);
        }

        protected override void OnDisable()
        {
            m_EventSystems.Remove(this);
            base.OnDisable();
        }

        protected virtual void Update()
        {
            if (current != this) return;
            var m = currentInputModule;
            if (m != null) m.Process();
        }

        /// <summary>
        /// The topmost enabled raycast-target graphic whose rect holds the screen point, on an enabled canvas; of
        /// several, the one later in the hierarchy (drawn on top).
        /// </summary>
        internal static GameObject RaycastGraphics(Vector2 screenPoint)
        {
            // Unity finds graphics only through each canvas's GraphicRaycaster and orders the hits
            // by sorting layer and order, then by draw depth. This stub needs no raycaster and
            // picks the top graphic by hierarchy order alone.
            Graphic best = null;
            List<int> bestPath = null;
            foreach (var g in Graphic.s_Active.ToArray())
            {
                if (g == null || !g.raycastTarget || !g.IsActive() || g.rectTransform == null) continue;
                var canvas = g.canvas;
                if (canvas == null || !canvas.isActiveAndEnabled) continue;
                if (!RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, screenPoint, null)) continue;
                var path = HierarchyPath(g.transform);
                if (best == null || ComparePaths(path, bestPath) > 0)
                {
                    best = g;
                    bestPath = path;
                }
            }
            return best != null ? best.gameObject : null;
        }

        static List<int> HierarchyPath(Transform t)
        {
            var path = new List<int>();
            for (; t != null; t = t.parent) path.Insert(0, t.GetSiblingIndex());
            return path;
        }

        static int ComparePaths(List<int> a, List<int> b)
        {
            for (int i = 0; i < a.Count && i < b.Count; i++)
                if (a[i] != b[i]) return a[i].CompareTo(b[i]);
            return a.Count.CompareTo(b.Count);
        }
    }

    [RequireComponent(typeof(EventSystem))]
    public abstract class BaseInputModule : UIBehaviour
    {
        protected EventSystem eventSystem { get { return GetComponent<EventSystem>(); } }

        public abstract void Process();

        public virtual bool IsPointerOverGameObject(int pointerId) { return false; }
    }

    public abstract class PointerInputModule : BaseInputModule
    {
        public const int kMouseLeftId = -1;

        protected Dictionary<int, PointerEventData> m_PointerData = new Dictionary<int, PointerEventData>();

        /// <summary>Bound by reflection in GameUtil (non-public instance, (int) -> PointerEventData).</summary>
        protected PointerEventData GetLastPointerEventData(int id)
        {
            PointerEventData data;
            m_PointerData.TryGetValue(id, out data);
            return data;
        }

        protected bool GetPointerData(int id, out PointerEventData data, bool create)
        {
            if (!m_PointerData.TryGetValue(id, out data) && create)
            {
                data = new PointerEventData(eventSystem) { pointerId = id };
                m_PointerData.Add(id, data);
                return true;
            }
            return false;
        }

        protected void RemovePointerData(PointerEventData data) { m_PointerData.Remove(data.pointerId); }

        public override bool IsPointerOverGameObject(int pointerId)
        {
            var last = GetLastPointerEventData(pointerId);
            return last != null && last.pointerEnter != null;
        }
    }

    /// <summary>Touches when there are any, otherwise the mouse (pointer id -1).</summary>
    public class StandaloneInputModule : PointerInputModule
    {
        public override void Process()
        {
            if (Input.touchCount > 0)
            {
                foreach (var touch in Input.touches)
                {
                    PointerEventData data;
                    GetPointerData(touch.fingerId, out data, true);
                    data.pointerEnter = EventSystem.RaycastGraphics(touch.position);
                    if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) RemovePointerData(data);
                }
                return;
            }
            PointerEventData mouse;
            GetPointerData(kMouseLeftId, out mouse, true);
            Vector2 pos = Input.mousePosition;
            mouse.pointerEnter = EventSystem.RaycastGraphics(pos);
        }
    }
}
