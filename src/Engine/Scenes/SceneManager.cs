using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace Engine
{
    public interface ISceneManager
    {
        AsyncProcess loadScene(string name, LoadSceneMode mode);
    }

    /// <summary>
    ///     Loads a scene and then fills it with the prefabs its config names (a JSON object: scene
    ///     name → list of prefab paths), instantiated with injection. The process is done a frame
    ///     after they are made, when their Start has run (a MenuConfigurator has opened its window).
    /// </summary>
    public class SceneManager : ISceneManager
    {
        private readonly Dictionary<string, string[]> _scenes;
        private readonly ISceneLoader _sceneLoader;
        private readonly IResourceManager _resourceManager;
        private readonly DiContainer _container;
        private readonly ICoroutineHost _coroutineHost;

        public SceneManager(string configName, ISceneLoader sceneLoader, IResourceManager resourceManager,
            DiContainer container, ICoroutineHost coroutineHost)
        {
            _sceneLoader = sceneLoader;
            _resourceManager = resourceManager;
            _container = container;
            _coroutineHost = coroutineHost;
            _scenes = Utils.loadObjectFromJson<Dictionary<string, string[]>>(configName, resourceManager);
        }

        /// <summary>
        /// A scene the config does not name throws KeyNotFoundException.
        /// </summary>
        public AsyncProcess loadScene(string name, LoadSceneMode mode)
        {
            var prefabs = _scenes[name];
            var process = new AsyncProcess();
            _coroutineHost.StartCoroutine(load(name, mode, prefabs, process));
            return process;
        }

        private IEnumerator load(string name, LoadSceneMode mode, string[] prefabs, AsyncProcess process)
        {
            var loading = _sceneLoader.loadScene(name, mode);
            while (!loading.isDone)
            {
                process.progress = loading.progress;
                yield return null;
            }
            foreach (var path in prefabs)
            {
                // A scene's objects keep their own names, as in the scene itself.
                var prefab = _resourceManager.load<GameObject>(path);
                _container.InstantiatePrefab(prefab).name = prefab.name;
            }
            yield return null;
            process.progress = 1;
            process.isDone = true;
        }
    }
}
