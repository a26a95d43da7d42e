using System;
using UnityEngine;
using Zenject;

namespace Engine
{
    public interface IResourceLoader
    {
        string loadText(string path);
    }

    public interface IResourceManager
    {
        string loadText(string path);
        T load<T>(string path) where T : UnityEngine.Object;
        T createInstanceAndGetComponent<T>(string path);
    }

    public interface IBundleLoader
    {
        AsyncProcess loadAssetBundle(string path, int version, Action<AsyncProcess> onCompleted);
    }

    /// <summary>
    ///     Reads text resources from Resources; a path may carry its file extension.
    /// </summary>
    public class ResourceLoader : IResourceLoader
    {
        public string loadText(string path)
        {
            var asset = Resources.Load<TextAsset>(Utils.removeFileExtension(path));
            if (asset == null)
            {
                throw new ArgumentException("resource not found: " + path);
            }
            return asset.text;
        }
    }

    /// <summary>
    ///     Loads resources and creates prefab instances, injected through the container.
    ///     Every resource here comes from Resources: no asset bundle is built for this program, so
    ///     the bundle config and the bundles' source folder are not read.
    /// </summary>
    public class ResourceManager : IResourceManager
    {
        private readonly IResourceLoader _loader;
        private readonly DiContainer _container;
        private readonly ILog _log;

        public ResourceManager(string configName, string bundlesSourcePath, IResourceLoader loader, DiContainer container, ILog log)
        {
            _loader = loader;
            _container = container;
            _log = log;
        }

        public string loadText(string path)
        {
            return _loader.loadText(path);
        }

        /// <summary>
        /// Null when there is no such resource, as Resources.Load gives.
        /// </summary>
        public T load<T>(string path) where T : UnityEngine.Object
        {
            if (path == null)
            {
                return null;
            }
            return Resources.Load<T>(Utils.removeFileExtension(path));
        }

        /// <summary>
        /// Instantiates the prefab with injection and returns the first component of type T in it;
        /// default when there is no such prefab.
        /// </summary>
        public T createInstanceAndGetComponent<T>(string path)
        {
            var prefab = load<GameObject>(path);
            if (prefab == null)
            {
                _log.logErrorFormat("prefab not found: path={0}", path);
                return default(T);
            }
            var instance = _container.InstantiatePrefab(prefab);
            return instance.GetComponentInChildren<T>(true);
        }
    }
}
