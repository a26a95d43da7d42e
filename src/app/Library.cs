/*
 * Maps library item names to resource paths, loaded once from a JSON config, and by name either
 * creates instances or loads assets through the resource manager.
 */
using System.Collections.Generic;
using UnityEngine;
using Engine;

namespace app {
    public class Library : ILibrary {
        private readonly IResourceManager _resourceManager;
        private readonly ILog _log;
        private Dictionary<string, string> _items;

        public Library(string configName, IResourceManager resourceManager, ILog log) {
            _resourceManager = resourceManager;
            _log = log;
            _items = Utils.loadObjectFromJson<Dictionary<string, string>>(configName, resourceManager);
        }

        public Transform createMovieClip(string name) {
            string path;

            // For an unknown name the error is logged and path stays null, and that null is still
            // passed to the resource manager.
            if (!_items.TryGetValue(name, out path))
                _log.logErrorFormat("library item not found: name={0}", name);

            return _resourceManager.createInstanceAndGetComponent<Transform>(path);
        }

        public bool isPathAvailable(string name) {
            // Checks only the name map, not whether the resource behind the path exists.
            return _items.ContainsKey(name);
        }

        public T createObject<T>(string name) where T : Object {
            string path;

            if (!_items.TryGetValue(name, out path))
                _log.logErrorFormat("library item not found: name={0}", name);

            return _resourceManager.load<T>(path);
        }
    }
}
