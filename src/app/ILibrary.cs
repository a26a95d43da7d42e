/*
 * Declares lookups by name that check whether a path exists, build a Transform, or create any
 * UnityEngine.Object subtype T.
 */
namespace app
{
    using System;
    using UnityEngine;

    public interface ILibrary
    {
        bool isPathAvailable(string name);
        Transform createMovieClip(string name);
        T createObject<T>(string name) where T : UnityEngine.Object;
    }
}
