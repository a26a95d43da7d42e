using System.Collections.Generic;

public static class ListUtils
{
    /// <summary>
    ///     Cuts the list to size items, or pads it with the default value up to size.
    /// </summary>
    public static void Resize<T>(List<T> list, int size)
    {
        if (size < list.Count)
        {
            list.RemoveRange(size, list.Count - size);
        }
        else
        {
            list.AddRange(new T[size - list.Count]);
        }
    }
}
