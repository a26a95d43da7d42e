using System.IO;
using UnityEngine;

namespace Engine.Cache
{
    /// <summary>
    ///     Files by name, such as "game.xml" or "config/texts_en.json".
    /// </summary>
    public interface IFileCache
    {
        bool containsFile(string name);
        string getText(string name);
        void setText(string name, string text);
        void deleteFile(string name);
    }

    /// <summary>
    ///     Files kept under Application.persistentDataPath/&lt;root&gt; (the data updater writes
    ///     them there). A name with no kept copy is served from the copy shipped in Resources at
    ///     &lt;root&gt;&lt;name&gt;.
    /// </summary>
    public class FileCache : IFileCache
    {
        private readonly string _root;
        private readonly string _folder;
        private readonly IResourceManager _resourceManager;

        public FileCache(string root, IResourceManager resourceManager)
        {
            _root = root;
            _folder = Path.Combine(Application.persistentDataPath, root);
            _resourceManager = resourceManager;
        }

        public bool containsFile(string name)
        {
            return File.Exists(filePath(name)) || shipped(name) != null;
        }

        /// <summary>
        /// Throws FileNotFoundException when there is neither a kept nor a shipped copy.
        /// </summary>
        public string getText(string name)
        {
            if (File.Exists(filePath(name)))
            {
                return File.ReadAllText(filePath(name));
            }
            var asset = shipped(name);
            if (asset == null)
            {
                throw new FileNotFoundException("file not in cache: " + name, name);
            }
            return asset.text;
        }

        public void setText(string name, string text)
        {
            var path = filePath(name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        /// <summary>
        /// Removes the kept copy; the shipped one, if any, is served again.
        /// </summary>
        public void deleteFile(string name)
        {
            if (File.Exists(filePath(name)))
            {
                File.Delete(filePath(name));
            }
        }

        private string filePath(string name)
        {
            return Path.Combine(_folder, name);
        }

        private TextAsset shipped(string name)
        {
            return _resourceManager.load<TextAsset>(_root + name);
        }
    }
}
