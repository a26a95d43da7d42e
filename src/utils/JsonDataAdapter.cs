using System;
using System.Collections;
using System.Globalization;
using LitJson;

namespace utils
{
    /// <summary>
    ///     Reads LitJson data; callable as static methods or as extensions on JsonData.
    /// </summary>
    public static class JsonDataAdapter
    {
        /// <summary>
        ///     Whether the data is an object with that key; false for null data.
        /// </summary>
        public static bool hasOwnProperty(this JsonData data, string key)
        {
            return data != null && data.IsObject && data.ContainsKey(key);
        }

        public static void removeProperty(this JsonData data, string key)
        {
            ((IDictionary)data).Remove(key);
        }

        /// <summary>
        ///     The items of an array, or the values of an object, in order.
        /// </summary>
        public static JsonData[] toArray(this JsonData data)
        {
            var items = new JsonData[data.Count];
            for (int i = 0; i < items.Length; i++)
            {
                items[i] = data[i];
            }

            return items;
        }

        /// <summary>
        ///     The items' texts.
        /// </summary>
        public static string[] extractStringArray(this JsonData data)
        {
            return Array.ConvertAll(toArray(data), item => item.ToString());
        }

        /// <summary>
        ///     A number of any JSON kind, or a string holding one.
        /// </summary>
        public static int toInt(this JsonData data)
        {
            return (int)toLong(data);
        }

        /// <summary>
        ///     A number of any JSON kind, or a string holding one; a fraction is cut off.
        /// </summary>
        public static long toLong(this JsonData data)
        {
            if (data.IsInt)
            {
                return (int)data;
            }

            if (data.IsLong)
            {
                return (long)data;
            }

            if (data.IsDouble)
            {
                return (long)(double)data;
            }

            return long.Parse((string)data, CultureInfo.InvariantCulture);
        }
    }
}
