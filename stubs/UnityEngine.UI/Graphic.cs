// Stand-in for Unity's UI (UnityEngine.UI): Graphic and MaskableGraphic, rebuilt once per frame when dirty.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public enum CanvasUpdate { PreRender = 3 }

    [RequireComponent(typeof(CanvasRenderer)), RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        static Material s_DefaultUI;
        static readonly VertexHelper s_VertexHelper = new VertexHelper();
        static Mesh s_Mesh;
        /// <summary>Enabled graphics (for the event system's hit test) and those waiting for a rebuild.</summary>
        internal static readonly List<Graphic> s_Active = new List<Graphic>();
        static readonly List<Graphic> s_Dirty = new List<Graphic>();

        static Graphic()
        {
            // The canvases rebuild after the frame's scripts and tweens, as Unity does before rendering.
            EngineLoop.onLateTick += RebuildDirty;
            EngineLoop.onReset += () => { s_Active.Clear(); s_Dirty.Clear(); };
        }

        [SerializeField] protected Material m_Material;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;

        [System.NonSerialized] bool m_VertsDirty;
        [System.NonSerialized] bool m_MaterialDirty;
        [System.NonSerialized] UnityAction m_OnDirtyVertsCallback;
        [System.NonSerialized] CanvasRenderer m_CanvasRenderer;

        public static Material defaultGraphicMaterial
        {
            get { return s_DefaultUI ?? (s_DefaultUI = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" }); }
        }

        public virtual Material defaultMaterial { get { return defaultGraphicMaterial; } }

        public virtual Color color
        {
            get { return m_Color; }
            set { if (m_Color == value) return; m_Color = value; SetVerticesDirty(); }
        }

        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }

        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultMaterial; }
            set { if (m_Material == value) return; m_Material = value; SetMaterialDirty(); }
        }

        public virtual Material materialForRendering { get { return material; } }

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

        public virtual void SetVerticesDirty()
        {
            if (!IsActive()) return;
            m_VertsDirty = true;
            RegisterForRebuild();
            if (m_OnDirtyVertsCallback != null) m_OnDirtyVertsCallback();
        }

        public virtual void SetMaterialDirty()
        {
            if (!IsActive()) return;
            m_MaterialDirty = true;
            RegisterForRebuild();
        }

        public void RegisterDirtyVerticesCallback(UnityAction action) { m_OnDirtyVertsCallback += action; }

        void RegisterForRebuild()
        {
            if (!s_Dirty.Contains(this)) s_Dirty.Add(this);
        }

        static void RebuildDirty()
        {
            if (s_Dirty.Count == 0) return;
            var list = s_Dirty.ToArray();
            s_Dirty.Clear();
            foreach (var g in list)
                if (g != null && g.IsActive()) g.Rebuild(CanvasUpdate.PreRender);
        }

        public virtual void Rebuild(CanvasUpdate update)
        {
            if (canvasRenderer.cull) return;
            if (update != CanvasUpdate.PreRender) return;
            if (m_VertsDirty)
            {
                UpdateGeometry();
                m_VertsDirty = false;
            }
            if (m_MaterialDirty)
            {
                UpdateMaterial();
                m_MaterialDirty = false;
            }
        }

        protected virtual void UpdateGeometry()
        {
            OnPopulateMesh(s_VertexHelper);
            if (s_Mesh == null) s_Mesh = new Mesh();
            s_VertexHelper.FillMesh(s_Mesh);
            canvasRenderer.SetMesh(s_Mesh);
        }

        protected virtual void UpdateMaterial()
        {
            canvasRenderer.materialCount = 1;
            canvasRenderer.SetMaterial(materialForRendering, 0);
            canvasRenderer.SetTexture(mainTexture);
        }

        /// <summary>One quad filling the rect, in the graphic's color.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            var r = GetPixelAdjustedRect();
            vh.Clear();
            vh.AddQuad(new Vector2(r.xMin, r.yMin), new Vector2(r.xMax, r.yMax), Vector2.zero, Vector2.one, color);
        }

        public Rect GetPixelAdjustedRect()
        {
            var rt = rectTransform;
            return rt != null ? rt.rect : new Rect(0, 0, 0, 0);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!s_Active.Contains(this)) s_Active.Add(this);
            SetAllDirty();
        }

        protected override void OnDisable()
        {
            s_Active.Remove(this);
            s_Dirty.Remove(this);
            var cr = GetComponent<CanvasRenderer>();
            if (cr != null) cr.Clear();
            base.OnDisable();
        }
    }

    /// <summary>The stand-in has no masks, so this adds nothing to Graphic.</summary>
    public abstract class MaskableGraphic : Graphic { }

    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Vector4 tangent;
        public Color32 color;
        public Vector2 uv0;
        public Vector2 uv1;

        public static UIVertex simpleVert = new UIVertex
        {
            position = Vector3.zero, normal = Vector3.back, tangent = new Vector4(1, 0, 0, -1),
            color = new Color32(255, 255, 255, 255), uv0 = Vector2.zero, uv1 = Vector2.zero
        };
    }

    /// <summary>Vertices and triangle indices a graphic builds in OnPopulateMesh.</summary>
    public class VertexHelper
    {
        readonly List<UIVertex> m_Verts = new List<UIVertex>();
        readonly List<int> m_Indices = new List<int>();

        public void Clear()
        {
            m_Verts.Clear();
            m_Indices.Clear();
        }

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            m_Indices.Add(idx0);
            m_Indices.Add(idx1);
            m_Indices.Add(idx2);
        }

        /// <summary>Four corners (bottom-left, top-left, top-right, bottom-right) as two triangles 0-1-2, 2-3-0.</summary>
        public void AddUIVertexQuad(UIVertex[] verts)
        {
            int start = m_Verts.Count;
            for (int i = 0; i < 4; i++) m_Verts.Add(verts[i]);
            AddTriangle(start, start + 1, start + 2);
            AddTriangle(start + 2, start + 3, start);
        }

        internal void AddQuad(Vector2 min, Vector2 max, Vector2 uvMin, Vector2 uvMax, Color32 color)
        {
            var q = new UIVertex[4];
            for (int i = 0; i < 4; i++) { q[i] = UIVertex.simpleVert; q[i].color = color; }
            q[0].position = new Vector3(min.x, min.y); q[0].uv0 = new Vector2(uvMin.x, uvMin.y);
            q[1].position = new Vector3(min.x, max.y); q[1].uv0 = new Vector2(uvMin.x, uvMax.y);
            q[2].position = new Vector3(max.x, max.y); q[2].uv0 = new Vector2(uvMax.x, uvMax.y);
            q[3].position = new Vector3(max.x, min.y); q[3].uv0 = new Vector2(uvMax.x, uvMin.y);
            AddUIVertexQuad(q);
        }

        /// <summary>Each three vertices of the stream become one triangle.</summary>
        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            if (verts == null) return;
            int start = m_Verts.Count;
            m_Verts.AddRange(verts);
            for (int i = 0; i + 2 < verts.Count; i += 3) AddTriangle(start + i, start + i + 1, start + i + 2);
        }

        /// <summary>The triangles expanded to one vertex per index (six per quad).</summary>
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (var i in m_Indices) stream.Add(m_Verts[i]);
        }

        /// <summary>The stand-in's Mesh is blank, so nothing is copied into it.</summary>
        public void FillMesh(Mesh mesh) { }

    }
}
