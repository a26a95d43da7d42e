// Stand-in for UnityEngine.SceneManagement (Unity's scene API): SceneManager.LoadSceneAsync returns an
// AsyncOperation that completes at the start of the next frame; a Single load then destroys the live
// root objects not marked DontDestroyOnLoad and makes the new scene the active one. Scene content is
// not loaded from anywhere: the game's own code creates it.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        private readonly string _name;

        internal Scene(string name)
        {
            _name = name;
        }

        public string name
        {
            get { return _name; }
        }
    }

    public static class SceneManager
    {
        private static Scene _activeScene = new Scene("app");

        public static Scene GetActiveScene()
        {
            return _activeScene;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            return new SceneLoadOperation(sceneName, mode);
        }

        internal static void reset()
        {
            _activeScene = new Scene("app");
        }

        private sealed class SceneLoadOperation : AsyncOperation
        {
            private readonly string _sceneName;
            private readonly LoadSceneMode _mode;
            private readonly int _frame = Time.frameCount;

            internal SceneLoadOperation(string sceneName, LoadSceneMode mode)
            {
                _sceneName = sceneName;
                _mode = mode;
                progress = 0.9f;
                PlayerLoop.pendingWork.Add(poll);
            }

            private bool poll()
            {
                if (Time.frameCount <= _frame)
                {
                    return false;
                }
                if (_mode == LoadSceneMode.Single)
                {
                    foreach (var root in LiveObjects.sceneRoots())
                    {
                        LiveObjects.destroyNow(root);
                    }
                    _activeScene = new Scene(_sceneName);
                }
                complete();
                return true;
            }
        }
    }
}
