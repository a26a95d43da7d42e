/*
 * Starts an asynchronous scene load and returns its AsyncProcess at once; a coroutine on the
 * coroutine host drives the wait, so callers poll the process, as SceneManager does, instead of
 * blocking.
 */
using UnityEngine.SceneManagement;

namespace Engine
{
    public interface ISceneLoader
    {
        AsyncProcess loadScene(string name, LoadSceneMode mode);
    }

    /// <summary>
    ///     Loads a Unity scene asynchronously; the process is done once the scene is active.
    /// </summary>
    public class SceneLoader : ISceneLoader
    {
        private readonly ICoroutineHost _coroutineHost;

        public SceneLoader(ICoroutineHost coroutineHost)
        {
            _coroutineHost = coroutineHost;
        }

        public AsyncProcess loadScene(string name, LoadSceneMode mode)
        {
            var process = new AsyncProcess();
            var operation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(name, mode);
            // The completion action is empty, so nothing else runs when loading ends; only the
            // process reports it.
            _coroutineHost.StartCoroutine(Utils.waitForAsyncOperation(operation, process, () => { }));
            return process;
        }
    }
}
