/*
 * Static helpers. They parse JSON text fetched through a resource manager or loader, strip file
 * extensions, and run coroutines that copy WWW or AsyncOperation progress into an AsyncProcess.
 * They also build a hierarchy path for a Unity object, add key-value pairs to a dictionary, parse
 * XML without its comments, and read the current Unix time in seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using externalLib;
using UnityEngine;
using utils;

namespace Engine
{
    public static class Utils
    {
        #region resources
        /// <summary>
        /// Загружает объект. Достаточно только названия файла - без пути.
        /// </summary>
        /// <param name="path"></param>
        public static T loadObjectFromJson<T>(string path, IResourceManager resMgr)
        {
            var result = resMgr.loadText(path);
            return Json.ToObject<T>(result);
        }

        /// <summary>
        ///     Load json object.
        /// </summary>
        /// <param name="path">File name without extension and path</param>
        public static T loadObjectFromJson<T>(string path, IResourceLoader resLdr)
        {
            var result = resLdr.loadText(path);
            return Json.ToObject<T>(result);
        }

        /// <summary>
        /// Example: "ui/main.json" gives "ui/main"; a path without an extension comes back
        /// unchanged.
        /// </summary>
        public static string removeFileExtension(string path)
        {
            var ext = Path.GetExtension(path);
            return string.IsNullOrEmpty(ext) ? path : path.Substring(0, path.Length - ext.Length);
        }

        public static IEnumerator waitForWWW(WWW www, AsyncProcess res, Action onCompleted)
        {
            while (!www.isDone && string.IsNullOrEmpty(www.error))
            {
                res.progress = www.progress;
                yield return null;
            }
            if (string.IsNullOrEmpty(www.error))
            {
                res.result = www;
                res.progress = 1;
            }
            else
            {
                res.error = www.error;
            }
            res.isDone = true;
            if (onCompleted != null)
            {
                onCompleted();
            }
        }

        /// <summary>
        /// Same pattern without an error branch; onCompleted is invoked without a null check, so
        /// callers must pass a callback.
        /// </summary>
        public static IEnumerator waitForAsyncOperation(AsyncOperation ao, AsyncProcess res, Action onCompleted)
        {
            while (!ao.isDone)
            {
                res.progress = ao.progress;
                yield return null;
            }
            res.progress = 1;
            res.isDone = true;
            onCompleted();
        }
        #endregion

        #region helper methods

        /// <summary>
        /// Walks up from the object's GameObject and puts each ancestor's name in front. For
        /// example, a component on "Btn" under "Panel" under "Canvas" gives "Canvas/Panel/Btn". An
        /// object that is neither a GameObject nor a Component yields just its own name. A null or
        /// destroyed object, through Unity's == overload, gives "null".
        /// </summary>
        public static string createFullNameOfObject(UnityEngine.Object obj)
        {
            if (obj == null)
            {
                return "null";
            }
            var result = new System.Text.StringBuilder(obj.name);
            GameObject go = null;
            if (obj is GameObject)
            {
                go = (GameObject) obj;
            }
            else if (obj is Component)
            {
                go = ((Component) obj).gameObject;
            }
            if (go != null)
            {
                while (go.transform.parent != null)
                {
                    go = go.transform.parent.gameObject;
                    // Inserting '/' and then the name, both at index 0, puts "name/" in front in
                    // the right order.
                    result.Insert(0, '/');
                    result.Insert(0, go.name);
                }
            }
            return result.ToString();
        }
        #endregion

        #region dictionary

        /// <summary>
        /// Takes alternating key and value arguments and turns keys into strings with ToString.
        /// Example: addKeyValues("a", 1, "b", 2) adds a→1 and b→2. An odd count throws before
        /// anything is added, and a null array adds nothing. A duplicate key makes Dictionary.Add
        /// throw after the earlier pairs have been added.
        /// </summary>
        public static Dictionary<string, object> addKeyValues(this Dictionary<string, object> dictionary,
            params object[] keyValues)
        {
            var count = keyValues != null ? keyValues.Length : 0;
            if ((count % 2) != 0)
            {
                throw new ArgumentException($"wrong key count: {count}", nameof(keyValues));
            }
            count = count / 2;
            // i counts pairs, and j points at each pair's key.
            for (int i = 0, j = 0; i < count; i++, j += 2)
            {
                dictionary.Add(keyValues[j].ToString(), keyValues[j + 1]);
            }
            return dictionary;
        }
        #endregion

    #region other

        /// <summary>
        /// The reader settings drop comments, so the returned document holds no comment nodes.
        /// </summary>
        public static System.Xml.XmlDocument loadXmlWithoutComments(string xml) {

            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();

            System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings();
            settings.IgnoreComments = true;

            using (StringReader sreader = new StringReader(xml)) {

                using( var reader = XmlReader.Create(sreader, settings) ) {

                    doc.Load( reader );
                }

            }

            return doc;
        }

        public static int unixTime()
        {
            // Seconds since the Unix epoch in UTC; the cast to Int32 cuts off the fraction.
            Int32 unixTimestamp = (Int32)(System.DateTime.UtcNow.Subtract(new System.DateTime(1970, 1, 1))).TotalSeconds;
            return unixTimestamp;
        }
        #endregion
    }
}
