// Stand-in for Unity's UI (UnityEngine.UI): Graphic and MaskableGraphic.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public enum CanvasUpdate { PreRender = 3 }

    [RequireComponent(typeof(CanvasRenderer)), RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        /// <summary>Enabled graphics (for the event system's hit test).</summary>
        internal static readonly List<Graphic> s_Active = new List<Graphic>();

        static Graphic()
        {
            EngineLoop.onReset += () => { s_Active.Clear(); };
        }

        [SerializeField] protected Material m_Material;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;

        [System.NonSerialized] UnityAction m_OnDirtyVertsCallback;
        [System.NonSerialized] CanvasRenderer m_CanvasRenderer;

        public virtual Color color
        {
            get { return m_Color; }
            set { if (m_Color == value) return; m_Color = value; SetVerticesDirty(); }
        }

        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }

        public virtual Material material
        {
            get { return m_Material; }
            set { if (m_Material == value) return; m_Material = value; SetMaterialDirty(); }
        }

        public virtual Texture mainTexture { get { return Texture2D.whiteTexture; } }

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        /// <summary>The nearest canvas above (or on) this object.</summary>
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }

        public CanvasRenderer canvasRenderer
        {
            get
            {
                if (m_CanvasRenderer == null)
                {
                    m_CanvasRenderer = GetComponent<CanvasRenderer>();
                    if (m_CanvasRenderer == null) m_CanvasRenderer = gameObject.AddComponent<CanvasRenderer>();
                }
                return m_CanvasRenderer;
            }
        }

        public virtual void SetAllDirty()
        {
            SetVerticesDirty();
            SetMaterialDirty();
        }

        /// <summary>Runs the callbacks (TextMultiLang's) that watch the vertices; the stand-in builds no mesh.</summary>
        public virtual void SetVerticesDirty()
        {
            if (!IsActive()) return;
            if (m_OnDirtyVertsCallback != null) m_OnDirtyVertsCallback();
        }

        /// <summary>The stand-in draws nothing, so there is no material to update.</summary>
        public virtual void SetMaterialDirty() { }

        public void RegisterDirtyVerticesCallback(UnityAction action) { m_OnDirtyVertsCallback += action; }

        /// <summary>Nothing calls it: the stand-in rebuilds no canvas (UnityUGUIDisplay overrides it).</summary>
        public virtual void Rebuild(CanvasUpdate update) { }

        /// <summary>Nothing calls it: the stand-in builds no mesh (TextMultiLang and UnityUGUIDisplay override it).</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh) { }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!s_Active.Contains(this)) s_Active.Add(this);
            SetAllDirty();
        }

        protected override void OnDisable()
        {
            s_Active.Remove(this);
            base.OnDisable();
        }
    }

    /// <summary>The stand-in has no masks, so this adds nothing to Graphic.</summary>
    public abstract class MaskableGraphic : Graphic { }

    /// <summary>Only the texture coordinates TextMultiLang's OnPopulateMesh sets.</summary>
    public struct UIVertex
    {
        public Vector2 uv0;
        public Vector2 uv1;
    }

    /// <summary>The vertex stream (three vertices a triangle) a graphic builds in OnPopulateMesh.</summary>
    public class VertexHelper
    {
        readonly List<UIVertex> m_Stream = new List<UIVertex>();

        public void Clear() { m_Stream.Clear(); }

        public void AddUIVertexTriangleStream(List<UIVertex> verts) { m_Stream.AddRange(verts); }

        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            stream.AddRange(m_Stream);
        }
    }
}
