// Stand-in for UnityEngine (Unity's engine API): Transform and RectTransform, the hierarchy (parent,
// children, sibling order, Find by name or path) and the position, rotation and scale kept as plain
// values (world values follow from the parents; nothing is laid out or drawn).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [SerializeField]
        internal Vector3 m_LocalPosition;
        [SerializeField]
        internal Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField]
        internal Vector3 m_LocalScale = Vector3.one;

        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        // Hierarchy

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                var t = this;
                while (t.parentTransform != null)
                {
                    t = t.parentTransform;
                }
                return t;
            }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == parentTransform)
            {
                return;
            }
            if (parent != null && parent.IsChildOf(this))
            {
                Debug.LogError("SetParent: cannot make '" + name + "' a child of its own descendant '" + parent.name + "'.");
                return;
            }
            var worldPosition = position;
            var worldRotation = rotation;
            var worldScale = lossyScale;

            setParentRaw(parent);

            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                localScale = parent != null ? divide(worldScale, parent.lossyScale) : worldScale;
            }
            if (gameObject != null && gameObject.isLive)
            {
                LiveObjects.refreshHierarchy(gameObject);
            }
        }

        /// <summary>Moves this transform under parent (as its last child) with no other effect.</summary>
        internal void setParentRaw(Transform parent)
        {
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = parent;
            if (parent != null)
            {
                parent.children.Add(this);
            }
        }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count)
            {
                throw new UnityException("Transform child out of bounds");
            }
            return children[index];
        }

        /// <summary>Finds a direct child by name, or a descendant by a path such as "a/b".</summary>
        public Transform Find(string n)
        {
            if (n == null)
            {
                throw new ArgumentNullException("n");
            }
            var current = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                Transform next = null;
                foreach (var child in current.children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public bool IsChildOf(Transform parent)
        {
            var t = this;
            while (t != null)
            {
                if (t == parent)
                {
                    return true;
                }
                t = t.parentTransform;
            }
            return false;
        }

        public int GetSiblingIndex()
        {
            // A root transform gives 0 here, while Unity gives its place among the scene's root
            // objects.
            return parentTransform != null ? parentTransform.children.IndexOf(this) : 0;
        }

        public void SetSiblingIndex(int index)
        {
            // Moving a root transform does nothing in this stub, while Unity reorders the scene's
            // root objects.
            if (parentTransform == null)
            {
                return;
            }
            var list = parentTransform.children;
            list.Remove(this);
            if (index < 0)
            {
                index = 0;
            }
            if (index > list.Count)
            {
                index = list.Count;
            }
            list.Insert(index, this);
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void DetachChildren()
        {
            foreach (var child in children.ToArray())
            {
                child.SetParent(null, true);
            }
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }

        /// <summary>Makes this transform a RectTransform in place (AddComponent&lt;RectTransform&gt;).</summary>
        internal RectTransform toRectTransform()
        {
            var rect = this as RectTransform;
            if (rect != null)
            {
                return rect;
            }
            var go = gameObject;
            rect = new RectTransform();
            rect.attach(go);
            rect.m_LocalPosition = m_LocalPosition;
            rect.m_LocalRotation = m_LocalRotation;
            rect.m_LocalScale = m_LocalScale;
            rect.anchoredPositionValue = new Vector2(m_LocalPosition.x, m_LocalPosition.y);
            if (parentTransform != null)
            {
                var index = parentTransform.children.IndexOf(this);
                parentTransform.children[index] = rect;
                rect.parentTransform = parentTransform;
            }
            foreach (var child in children)
            {
                child.parentTransform = rect;
                rect.children.Add(child);
            }
            children.Clear();
            parentTransform = null;
            go.components[0] = rect;
            isDestroyed = true;
            return rect;
        }

        // Local values

        internal virtual Vector3 getLocalPosition()
        {
            return m_LocalPosition;
        }

        internal virtual void setLocalPosition(Vector3 value)
        {
            m_LocalPosition = value;
        }

        public Vector3 localPosition
        {
            get { return getLocalPosition(); }
            set { setLocalPosition(value); }
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = value; }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        // World values

        public Vector3 position
        {
            get { return parentTransform != null ? parentTransform.TransformPoint(localPosition) : localPosition; }
            set { localPosition = parentTransform != null ? parentTransform.InverseTransformPoint(value) : value; }
        }

        public Quaternion rotation
        {
            get { return parentTransform != null ? parentTransform.rotation * m_LocalRotation : m_LocalRotation; }
            set { localRotation = parentTransform != null ? Quaternion.Inverse(parentTransform.rotation) * value : value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get { return parentTransform != null ? Vector3.Scale(parentTransform.lossyScale, m_LocalScale) : m_LocalScale; }
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            // The world scale is applied along the world rotation's axes, so this matches Unity's
            // full matrix only when no ancestor combines non-uniform scale with a rotated child;
            // Unity then gives a skewed result that one scale per axis cannot express.
            return this.position + rotation * Vector3.Scale(lossyScale, position);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            return divide(Quaternion.Inverse(rotation) * (position - this.position), lossyScale);
        }

        public Vector3 InverseTransformDirection(Vector3 direction)
        {
            return Quaternion.Inverse(rotation) * direction;
        }

        public void Rotate(Vector3 eulers)
        {
            localRotation = m_LocalRotation * Quaternion.Euler(eulers);
        }

        internal static Vector3 divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x != 0f ? a.x / b.x : 0f, b.y != 0f ? a.y / b.y : 0f, b.z != 0f ? a.z / b.z : 0f);
        }
    }

    /// <summary>
    /// Kept values: anchors, pivot, sizeDelta and anchoredPosition. The rect and the local position
    /// follow from them and from the parent's rect, as in Unity; nothing is laid out.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        [SerializeField]
        internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField]
        internal Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField]
        internal Vector2 anchoredPositionValue;
        [SerializeField]
        internal Vector2 m_SizeDelta = new Vector2(100f, 100f);
        [SerializeField]
        internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin
        {
            get { return m_AnchorMin; }
            set { m_AnchorMin = value; }
        }

        public Vector2 anchorMax
        {
            get { return m_AnchorMax; }
            set { m_AnchorMax = value; }
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
            set { m_Pivot = value; }
        }

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set { m_SizeDelta = value; }
        }

        public Vector2 anchoredPosition
        {
            get { return anchoredPositionValue; }
            set { anchoredPositionValue = value; }
        }

        private Vector2 parentSize
        {
            get
            {
                var parentRect = parentTransform as RectTransform;
                return parentRect != null ? parentRect.rect.size : Vector2.zero;
            }
        }

        public Rect rect
        {
            get
            {
                var size = Vector2.Scale(parentSize, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        /// <summary>The point of the parent's rect that anchoredPosition is measured from.</summary>
        private Vector2 anchorReference
        {
            get
            {
                var parentRect = parentTransform as RectTransform;
                if (parentRect == null)
                {
                    return Vector2.zero;
                }
                var r = parentRect.rect;
                var anchor = new Vector2(
                    Mathf.Lerp(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x),
                    Mathf.Lerp(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y));
                return r.min + Vector2.Scale(r.size, anchor);
            }
        }

        internal override Vector3 getLocalPosition()
        {
            var p = anchorReference + anchoredPositionValue;
            return new Vector3(p.x, p.y, m_LocalPosition.z);
        }

        internal override void setLocalPosition(Vector3 value)
        {
            anchoredPositionValue = new Vector2(value.x, value.y) - anchorReference;
            m_LocalPosition = value;
        }

        private void getLocalCorners(Vector3[] fourCornersArray)
        {
            var r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            getLocalCorners(fourCornersArray);
            for (var i = 0; i < 4; i++)
            {
                fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
            }
        }

    }
}
