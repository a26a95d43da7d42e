using UnityEngine;
using UnityEngine.UI;

namespace utils
{
    /// <summary>
    ///     Display-list style helpers over Unity's hierarchy; the Transform ones also work as
    ///     extensions.
    /// </summary>
    public static class UnityAdapter
    {
        /// <summary>
        ///     The first descendant with that name, searching each child's subtree in turn; null
        ///     when there is none.
        /// </summary>
        public static Transform FindChildRecursive(this Transform parent, string name)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                var child = parent.GetChild(i);
                if (child.name == name)
                {
                    return child;
                }

                var found = FindChildRecursive(child, name);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        /// <summary>
        ///     Destroys every child.
        /// </summary>
        public static void RemoveChildren(this Transform parent)
        {
            for (int i = parent.childCount - 1; i >= 0; i--)
            {
                Object.Destroy(parent.GetChild(i).gameObject);
            }
        }

        /// <summary>
        ///     Puts the child under the parent keeping its local position, rotation and scale; with
        ///     snapToParent it is moved onto the parent's origin.
        /// </summary>
        public static void addChild(this Transform parent, Transform child, bool snapToParent = false)
        {
            child.SetParent(parent, false);
            if (snapToParent)
            {
                child.localPosition = Vector3.zero;
            }
        }

        public static void visible(GameObject gameObject, bool value)
        {
            gameObject.SetActive(value);
        }

        public static bool isVisible(GameObject gameObject)
        {
            return gameObject.activeSelf;
        }

        public static void setAlpha(Graphic graphic, float alpha)
        {
            var color = graphic.color;
            color.a = alpha;
            graphic.color = color;
        }
    }
}
