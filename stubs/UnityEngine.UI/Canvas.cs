// Stand-in for Unity's UI (UnityEngine.UI): the engine-side UI types Canvas, CanvasGroup, CanvasRenderer and RectTransformUtility.
namespace UnityEngine
{
    /// <summary>A screen-space overlay canvas (the builders nest none).</summary>
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        /// <summary>
        /// An overlay canvas covers the screen, as Unity drives it: centred on the screen, one unit a pixel,
        /// so its world positions are screen positions.
        /// </summary>
        internal void DriveOverlayRect()
        {
            var rt = transform as RectTransform;
            if (rt == null) return;
            rt.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0);
            rt.rotation = Quaternion.identity;
            rt.localScale = Vector3.one;
            rt.sizeDelta = new Vector2(Screen.width, Screen.height);
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;

        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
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
                canvas.DriveOverlayRect();
                cam = null;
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
