// Stand-in for UnityEngine (Unity's engine API): AsyncOperation (isDone, progress), which coroutines
// wait on, and AssetBundle.LoadFromFileAsync, which completes at the start of the next frame with a
// stand-in bundle when the file exists (assetBundle null when it does not).
using System.IO;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        private bool _isDone;

        public bool isDone
        {
            get { return _isDone; }
        }

        public float progress { get; internal set; }

        internal void complete()
        {
            progress = 1f;
            _isDone = true;
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        private readonly string _path;
        private readonly int _frame = Time.frameCount;

        internal AssetBundleCreateRequest(string path)
        {
            _path = path;
            PlayerLoop.pendingWork.Add(poll);
        }

        public AssetBundle assetBundle { get; private set; }

        private bool poll()
        {
            if (Time.frameCount <= _frame)
            {
                return false;
            }
            if (_path != null && File.Exists(_path))
            {
                assetBundle = new AssetBundle { name = Path.GetFileName(_path) };
            }
            complete();
            return true;
        }
    }

    /// <summary>A stand-in bundle: it knows its name and holds no assets.</summary>
    public class AssetBundle : Object
    {
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            return new AssetBundleCreateRequest(path);
        }
    }
}
