using System;
using System.Collections;
using Engine.Net;
using LitJson;
using UnityEngine;

namespace Server
{
    /// <summary>
    ///     Helpers shared by the local server's executers and locations.
    /// </summary>
    public static class SUtils
    {
        /// <summary>
        /// Logs an incoming request under the executer's short tag.
        /// </summary>
        public static void debugParams(URLRequest request, string tag)
        {
            Debug.LogFormat("LocalServer :: {0} {1} {2}", tag, request.url,
                request.data == null ? string.Empty : JsonMapper.ToJson(request.data));
        }

        /// <summary>
        /// Removes the key at the end of keyPath, walking down the path from data; a path that is
        /// not there changes nothing. Example: ["200"] removes item 200 from the inventory.
        /// </summary>
        public static void unset(JsonData data, string[] keyPath)
        {
            for (int i = 0; i < keyPath.Length - 1; i++)
            {
                if (!utils.JsonDataAdapter.hasOwnProperty(data, keyPath[i]))
                {
                    return;
                }
                data = data[keyPath[i]];
            }
            if (utils.JsonDataAdapter.hasOwnProperty(data, keyPath[keyPath.Length - 1]))
            {
                ((IDictionary)data).Remove(keyPath[keyPath.Length - 1]);
            }
        }

        /// <summary>
        /// Rounds halves away from zero, as the server does: 4.5 gives 5.
        /// </summary>
        public static int round(double value)
        {
            return (int)Math.Round(value, MidpointRounding.AwayFromZero);
        }
    }
}
