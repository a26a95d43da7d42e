// Stand-in for UnityEngine.UI (Unity's UI system): Graphic and MaskableGraphic and the drawn components
// Image, RawImage and Text, as holders of the state that scripts set and read (sprite, fillAmount,
// colour, text ...). Nothing is drawn or laid out.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField]
        private Color m_Color = Color.white;
        [SerializeField]
        private Material m_Material;
        [SerializeField]
        private bool m_RaycastTarget = true;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        /// <summary>
        /// With no material set, this stub returns null, unlike Unity, which returns the graphic's
        /// default material.
        /// </summary>
        public virtual Material material
        {
            get { return m_Material; }
            set { m_Material = value; }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        public virtual void SetNativeSize()
        {
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple = 0,
            Sliced = 1,
            Tiled = 2,
            Filled = 3
        }

        [SerializeField]
        private Sprite m_Sprite;
        [SerializeField]
        private Type m_Type = Type.Simple;
        [SerializeField]
        private bool m_PreserveAspect;
        [SerializeField]
        private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public Type type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        public bool preserveAspect
        {
            get { return m_PreserveAspect; }
            set { m_PreserveAspect = value; }
        }

        /// <summary>Kept between 0 and 1, as Unity clamps it.</summary>
        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        /// <summary>The layout minimum height; an image asks for none.</summary>
        public float minHeight
        {
            get { return 0f; }
        }

        /// <summary>Sizes the RectTransform to the sprite's pixel size, as Unity does.</summary>
        public override void SetNativeSize()
        {
            if (m_Sprite != null && rectTransform != null)
            {
                rectTransform.anchorMax = rectTransform.anchorMin;
                // This stub uses the sprite's raw pixel size, unlike Unity, which divides it by
                // the image's pixelsPerUnit; the two agree only when that is 1.
                rectTransform.sizeDelta = new Vector2(m_Sprite.rect.width, m_Sprite.rect.height);
            }
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField]
        private Texture m_Texture;

        public Texture texture
        {
            get { return m_Texture; }
            set { m_Texture = value; }
        }

        /// <summary>Sizes the RectTransform to the texture's pixel size, as Unity does.</summary>
        public override void SetNativeSize()
        {
            if (m_Texture != null && rectTransform != null)
            {
                rectTransform.anchorMax = rectTransform.anchorMin;
                // This stub uses the whole texture size, unlike Unity, which scales it by uvRect's
                // width and height and rounds the result.
                rectTransform.sizeDelta = new Vector2(m_Texture.width, m_Texture.height);
            }
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField]
        private string m_Text = "";
        [SerializeField]
        private TextAnchor m_Alignment = TextAnchor.UpperLeft;
        [SerializeField]
        private int m_MaxSize = 40;

        /// <summary>Null is kept as "", as Unity does.</summary>
        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }

        public TextAnchor alignment
        {
            get { return m_Alignment; }
            set { m_Alignment = value; }
        }

        public int resizeTextMaxSize
        {
            get { return m_MaxSize; }
            set { m_MaxSize = value; }
        }
    }
}

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8
    }
}
