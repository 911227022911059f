// Stand-in for Unity's UI (UnityEngine.UI): Image (sprite, fillAmount).
namespace UnityEngine.UI
{
    /// <summary>
    /// Keeps sprite and fillAmount but draws nothing, unlike Unity's Image.
    /// </summary>
    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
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
    }
}
