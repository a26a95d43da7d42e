using UnityEngine;

/// <summary>
///     Sizes of UI objects; the Transform ones also work as extensions. A Transform passed in must
///     be a RectTransform.
/// </summary>
public static class RectTransformUtils
{
    public static float GetWidth(this Transform transform)
    {
        return ((RectTransform)transform).rect.width;
    }

    public static float GetHeight(this Transform transform)
    {
        return ((RectTransform)transform).rect.height;
    }

    /// <summary>
    ///     Sets the width through sizeDelta, so it holds for an object whose anchors do not
    ///     stretch it.
    /// </summary>
    public static void SetWidth(this RectTransform transform, float width)
    {
        transform.sizeDelta = new Vector2(width, transform.sizeDelta.y);
    }

    /// <summary>
    ///     Whether the rectangles share some area; touching edges do not count.
    /// </summary>
    public static bool Intersect(Rect a, Rect b)
    {
        return a.xMin < b.xMax && a.xMax > b.xMin && a.yMin < b.yMax && a.yMax > b.yMin;
    }
}
