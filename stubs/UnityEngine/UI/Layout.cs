// Stand-in for UnityEngine.UI (Unity's UI system): ScrollRect (its normalized positions move the content
// RectTransform as in Unity), the layout groups and CanvasScaler/GraphicRaycaster as holders of their
// settings. Nothing is laid out automatically.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        [SerializeField]
        private RectTransform m_Content;

        private Vector2 _velocity;

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        /// <summary>Kept as set: nothing scrolls by itself in the stand-in.</summary>
        public Vector2 velocity
        {
            get { return _velocity; }
            set { _velocity = value; }
        }

        /// <summary>The content's rect in the scroll rect's local space.</summary>
        private Rect contentBounds()
        {
            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            var min = transform.InverseTransformPoint(corners[0]);
            var max = transform.InverseTransformPoint(corners[2]);
            return Rect.MinMaxRect(Math.Min(min.x, max.x), Math.Min(min.y, max.y), Math.Max(min.x, max.x), Math.Max(min.y, max.y));
        }

        /// <summary>0 when the content's start is at the view's start, 1 when its end is at the view's end.</summary>
        private float getNormalized(int axis)
        {
            if (m_Content == null)
            {
                return 0f;
            }
            var content = contentBounds();
            var view = ((RectTransform)transform).rect;
            var hidden = content.size[axis] - view.size[axis];
            if (hidden <= 0f)
            {
                return view.min[axis] > content.min[axis] ? 1f : 0f;
            }
            return (view.min[axis] - content.min[axis]) / hidden;
        }

        private void setNormalized(int axis, float value)
        {
            if (m_Content == null)
            {
                return;
            }
            var content = contentBounds();
            var view = ((RectTransform)transform).rect;
            var hidden = content.size[axis] - view.size[axis];
            var offset = view.min[axis] - value * hidden - content.min[axis];
            var p = m_Content.anchoredPosition;
            p[axis] += offset;
            m_Content.anchoredPosition = p;
        }

        public float horizontalNormalizedPosition
        {
            get { return getNormalized(0); }
            set { setNormalized(0, value); }
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(getNormalized(0), getNormalized(1)); }
            set
            {
                setNormalized(0, value.x);
                setNormalized(1, value.y);
            }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField]
        protected float m_Spacing;

        public float spacing
        {
            get { return m_Spacing; }
            set { m_Spacing = value; }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
    }

    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        [SerializeField]
        private Vector2 m_ReferenceResolution = new Vector2(800f, 600f);

        public Vector2 referenceResolution
        {
            get { return m_ReferenceResolution; }
            set { m_ReferenceResolution = value; }
        }
    }

    /// <summary>
    /// Holds nothing and finds no hits here, while Unity's component turns pointer events into hits
    /// on the canvas's graphics.
    /// </summary>
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : UIBehaviour
    {
    }
}
