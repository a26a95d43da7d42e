using System.Collections.Generic;

namespace utils
{
    /// <summary>
    ///     ActionScript array operations (shift, pop, concat, join, splice) over .NET collections.
    /// </summary>
    public static class CollectionsAdapter
    {
        /// <summary>Removes and returns the first element; default when the list is empty.</summary>
        public static T shift<T>(List<T> list)
        {
            if (list.Count == 0)
            {
                return default(T);
            }
            T first = list[0];
            list.RemoveAt(0);
            return first;
        }

        /// <summary>Removes and returns the last element; default when the list is empty.</summary>
        public static T pop<T>(this List<T> list)
        {
            if (list.Count == 0)
            {
                return default(T);
            }
            T last = list[list.Count - 1];
            list.RemoveAt(list.Count - 1);
            return last;
        }

        /// <summary>The elements of a followed by those of b (a null b adds nothing).</summary>
        public static T[] concat<T>(T[] a, T[] b)
        {
            var all = new List<T>(a);
            if (b != null)
            {
                all.AddRange(b);
            }
            return all.ToArray();
        }

        public static string join<T>(List<T> list, string separator)
        {
            return string.Join(separator, list);
        }

        /// <summary>Removes the element at index (ActionScript's splice(index, 1)).</summary>
        public static void removeAllFrom<T>(List<T> list, int index)
        {
            list.RemoveAt(index);
        }
    }
}
