// Stand-in for Unity's UI (UnityEngine.UI): the engine-side UI types Canvas, CanvasGroup, CanvasRenderer and RectTransformUtility.
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0 }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [SerializeField] RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
        [SerializeField] Camera m_Camera;
        [SerializeField] int m_SortingOrder;

        public RenderMode renderMode { get { return m_RenderMode; } set { m_RenderMode = value; } }
        public Camera worldCamera { get { return m_Camera; } set { m_Camera = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }

        public bool isRootCanvas
        {
            get { var p = transform.parent; return p == null || p.GetComponentInParent<Canvas>() == null; }
        }

        public Canvas rootCanvas
        {
            get
            {
                var c = this;
                for (var p = transform.parent; p != null; p = p.parent)
                {
                    var pc = p.GetComponent<Canvas>();
                    if (pc != null) c = pc;
                }
                return c;
            }
        }

        /// <summary>
        /// An overlay root canvas covers the screen, as Unity drives it: centred on the screen, one unit a pixel,
        /// so its world positions are screen positions.
        /// </summary>
        internal void DriveOverlayRect()
        {
            var rt = transform as RectTransform;
            if (rt == null || m_RenderMode != RenderMode.ScreenSpaceOverlay || !isRootCanvas) return;
            rt.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0);
            rt.rotation = Quaternion.identity;
            rt.localScale = Vector3.one;
            rt.sizeDelta = new Vector2(Screen.width, Screen.height);
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        [SerializeField] bool m_BlocksRaycasts = true;
        [SerializeField] bool m_IgnoreParentGroups;

        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
        public bool ignoreParentGroups { get { return m_IgnoreParentGroups; } set { m_IgnoreParentGroups = value; } }
    }

    /// <summary>Draws nothing.</summary>
    public sealed class CanvasRenderer : Component
    {
        public bool cull { get; set; }

        public void SetMesh(Mesh mesh) { }
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// Where the screen point's ray meets the rect's plane. Under an overlay canvas the camera is not used
        /// (Unity's raycaster passes none there either), so the point is the screen point itself.
        /// </summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            var canvas = rect.GetComponentInParent<Canvas>();
            if (canvas != null)
            {
                canvas = canvas.rootCanvas;
                canvas.DriveOverlayRect();
                if (canvas.renderMode == RenderMode.ScreenSpaceOverlay) cam = null;
            }
            Ray ray = cam != null ? cam.ScreenPointToRay(screenPoint) : new Ray(new Vector3(screenPoint.x, screenPoint.y, -100f), Vector3.forward);
            Vector3 normal = rect.rotation * Vector3.back;
            float denom = Vector3.Dot(ray.direction, normal);
            if (Mathf.Abs(denom) < 1e-6f) return false;
            float t = Vector3.Dot(rect.position - ray.origin, normal) / denom;
            if (t < 0) return false;
            worldPoint = ray.origin + ray.direction * t;
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 world;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out world)) return false;
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector2 p;
            if (!ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out p)) return false;
            var r = rect.rect;
            return p.x >= r.xMin && p.x < r.xMax && p.y >= r.yMin && p.y < r.yMax;
        }
    }
}
