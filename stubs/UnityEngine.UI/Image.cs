// Stand-in for Unity's UI (UnityEngine.UI): Image, a sprite drawn over the rect (filled images cut by fillAmount).
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Filled = 3 }

        [SerializeField] Sprite m_Sprite;
        [SerializeField] Type m_Type = Type.Simple;
        [Range(0, 1)] [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { if (m_Sprite == value) return; m_Sprite = value; SetAllDirty(); }
        }


        public float fillAmount
        {
            get { return m_FillAmount; }
            set
            {
                value = Mathf.Clamp01(value);
                if (m_FillAmount == value) return;
                m_FillAmount = value;
                SetVerticesDirty();
            }
        }

        public override Texture mainTexture
        {
            get
            {
                if (m_Sprite != null) return m_Sprite.texture;
                return material != null && material.mainTexture != null ? material.mainTexture : Texture2D.whiteTexture;
            }
        }

        /// <summary>
        /// One quad over the rect; a Filled image keeps the fillAmount share of it, filled from the left
        /// (the stand-in has no other fill methods).
        /// </summary>
        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            toFill.Clear();
            var r = GetPixelAdjustedRect();
            var min = new Vector2(r.xMin, r.yMin);
            var max = new Vector2(r.xMax, r.yMax);
            var uvMax = Vector2.one;
            if (m_Type == Type.Filled)
            {
                if (m_FillAmount <= 0) return;
                max.x = min.x + r.width * m_FillAmount;
                uvMax.x = m_FillAmount;
            }
            toFill.AddQuad(min, max, Vector2.zero, uvMax, color);
        }
    }
}
