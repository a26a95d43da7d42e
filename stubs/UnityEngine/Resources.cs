// Stand-in for UnityEngine (Unity's engine API): Resources.Load from a resource folder on disk
// (stand-in-only Resources.rootPath, by default "Resources" next to the program). A text file
// (.json/.xml/.txt/.bytes ...) loads as a TextAsset, a placeholder prefab file "<path>.prefab" as a
// GameObject template (see PrefabFile), and any other file as a blank art object of the asked type.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly string[] textExtensions = { ".json", ".xml", ".txt", ".bytes", ".csv", ".html", ".htm", ".yaml", ".fnt" };
        private static string _rootPath;
        private static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, Object> art = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Stand-in-only: the folder resource paths are relative to; setting it forgets cached loads.</summary>
        public static string rootPath
        {
            get { return _rootPath ?? Path.Combine(AppContext.BaseDirectory, "Resources"); }
            set
            {
                _rootPath = value;
                prefabs.Clear();
                art.Clear();
            }
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null)
            {
                return null;
            }
            var files = findFiles(path);
            if (files.Count == 0)
            {
                return null;
            }
            var type = systemTypeInstance ?? typeof(Object);

            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type == typeof(Object))
            {
                var prefabFile = files.Find(f => f.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase));
                if (prefabFile != null)
                {
                    var template = loadPrefab(prefabFile);
                    if (template == null || type == typeof(GameObject) || type == typeof(Object))
                    {
                        return template;
                    }
                    return template.GetComponent(type);
                }
                if (type != typeof(Object))
                {
                    return null;
                }
            }

            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                foreach (var ext in textExtensions)
                {
                    var textFile = files.Find(f => f.EndsWith(ext, StringComparison.OrdinalIgnoreCase));
                    if (textFile != null)
                    {
                        return new TextAsset(File.ReadAllBytes(textFile)) { name = Path.GetFileNameWithoutExtension(textFile) };
                    }
                }
                if (type == typeof(TextAsset))
                {
                    return null;
                }
            }

            if (type == typeof(Object))
            {
                // An untyped load of a file that is neither text nor a prefab gives a blank
                // Texture2D in this stub, while Unity gives the file's own imported asset,
                // whatever its type.
                type = typeof(Texture2D);
            }
            if (type.IsAbstract)
            {
                return null;
            }
            return loadArt(files[0], type);
        }

        // Files

        /// <summary>Files whose name without extension is the last part of path (case-insensitive), .meta left out.</summary>
        private static List<string> findFiles(string path)
        {
            var result = new List<string>();
            var dir = rootPath;
            var parts = path.Replace('\\', '/').Trim('/').Split('/');
            for (var i = 0; i < parts.Length - 1; i++)
            {
                dir = findEntry(dir, parts[i], true);
                if (dir == null)
                {
                    return result;
                }
            }
            if (!Directory.Exists(dir))
            {
                return result;
            }
            var baseName = parts[parts.Length - 1];
            var exact = new List<string>();
            foreach (var file in Directory.GetFiles(dir))
            {
                var fileName = Path.GetFileName(file);
                if (fileName.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                var stem = Path.GetFileNameWithoutExtension(file);
                if (stem == baseName)
                {
                    exact.Add(file);
                }
                else if (string.Equals(stem, baseName, StringComparison.OrdinalIgnoreCase))
                {
                    result.Add(file);
                }
            }
            exact.Sort(StringComparer.Ordinal);
            result.Sort(StringComparer.Ordinal);
            exact.AddRange(result);
            return exact;
        }

        private static string findEntry(string dir, string name, bool directory)
        {
            var direct = Path.Combine(dir, name);
            if (Directory.Exists(direct))
            {
                return direct;
            }
            if (!Directory.Exists(dir))
            {
                return null;
            }
            foreach (var entry in Directory.GetDirectories(dir))
            {
                if (string.Equals(Path.GetFileName(entry), name, StringComparison.OrdinalIgnoreCase))
                {
                    return entry;
                }
            }
            return null;
        }

        private static GameObject loadPrefab(string file)
        {
            GameObject template;
            if (!prefabs.TryGetValue(file, out template) || template == null)
            {
                template = PrefabFile.build(File.ReadAllText(file), Path.GetFileNameWithoutExtension(file), file);
                prefabs[file] = template;
            }
            return template;
        }

        /// <summary>A blank art object named after the file, one per file and type.</summary>
        private static Object loadArt(string file, Type type)
        {
            var key = file + "|" + type.FullName;
            Object asset;
            if (art.TryGetValue(key, out asset) && asset != null)
            {
                return asset;
            }
            // The result is a blank object named after the file, with none of its content; Unity
            // would give the imported asset with its data.
            asset = createBlank(type, Path.GetFileNameWithoutExtension(file), file);
            if (asset != null)
            {
                art[key] = asset;
            }
            return asset;
        }

        /// <summary>A blank object of an art type; a Sprite or Texture2D takes its size from a PNG file.</summary>
        internal static Object createBlank(Type type, string name, string file)
        {
            Object asset;
            if (type == typeof(Texture2D) || type == typeof(Texture))
            {
                asset = blankTexture(name, file);
            }
            else if (type == typeof(Sprite))
            {
                asset = Sprite.create(blankTexture(name, file));
            }
            else if (type == typeof(Material))
            {
                asset = new Material((Shader)null);
            }
            else
            {
                var ctor = type.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (ctor == null)
                {
                    return null;
                }
                asset = (Object)ctor.Invoke(null);
            }
            asset.name = name;
            return asset;
        }

        private static Texture2D blankTexture(string name, string file)
        {
            // A texture starts as 8x8 and gets no pixels from the file, while Unity gives the
            // imported image with its pixels; at most the first 24 bytes of a PNG are read.
            var texture = new Texture2D(8, 8) { name = name };
            if (file != null && file.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
            {
                var header = new byte[24];
                using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read))
                {
                    if (stream.Read(header, 0, 24) == 24)
                    {
                        texture.LoadImage(header);
                    }
                }
            }
            return texture;
        }
    }
}
