using System.Runtime.CompilerServices;

namespace utils
{
    /// <summary>
    ///     Edges of a Rectangle in Unity's y-up space. A rectangle read in Unity coordinates has y
    ///     on its top edge; one converted from Flash coordinates keeps y on its bottom edge.
    /// </summary>
    public static class RectAdapter
    {
        private static readonly ConditionalWeakTable<Rectangle, object> _unity = new ConditionalWeakTable<Rectangle, object>();

        /// <summary>Records whether rec's y is its top edge (Unity) or its bottom edge (Flash).</summary>
        public static void SetUnityPers(Rectangle rec, bool unity)
        {
            _unity.AddOrUpdate(rec, unity);
        }

        private static bool isUnity(Rectangle rec)
        {
            object unity;
            return _unity.TryGetValue(rec, out unity) && (bool)unity;
        }

        public static float top(Rectangle rec)
        {
            return isUnity(rec) ? rec.y : rec.y + rec.height;
        }

        public static float bottom(Rectangle rec)
        {
            return isUnity(rec) ? rec.y - rec.height : rec.y;
        }

        public static float right(Rectangle rec)
        {
            return rec.x + rec.width;
        }
    }
}
