/*
 * Starts loading an AssetBundle from a URL or a file path and returns an AsyncProcess at once. The
 * wait runs as a coroutine on the injected host, and onCompleted receives the same AsyncProcess
 * that was returned.
 */
using System;
using UnityEngine;

namespace Engine
{
    public class BundleLoader : IBundleLoader
    {
        private ICoroutineHost _coroutineHost;
        
        public BundleLoader(ICoroutineHost coroutineHost)
        {
            _coroutineHost = coroutineHost;
        }

        public AsyncProcess loadAssetBundle(string path, int version, Action<AsyncProcess> onCompleted)
        {
            AsyncProcess res = new AsyncProcess();

            // Paths starting with http, https included, go through the WWW cache keyed by version.
            // Other paths load from disk, and version is ignored.
            bool isWeb = path.StartsWith("http");

            if (isWeb)
            {
                var www = WWW.LoadFromCacheOrDownload(path, version);

                _coroutineHost.StartCoroutine(Utils.waitForWWW(www, res, () =>
                {
                    // The result holds the WWW object after the wait; it is replaced by its
                    // assetBundle, and stays null if nothing was stored.
                    if (res.result != null) res.result = ((WWW)res.result).assetBundle;
                    if (onCompleted != null) onCompleted(res);
                }));
            }
            else
            {
                var request = AssetBundle.LoadFromFileAsync(path);

                _coroutineHost.StartCoroutine(Utils.waitForAsyncOperation(request, res, () =>
                {
                    res.result = request.assetBundle;
                    if (onCompleted != null) onCompleted(res);
                }));
            }

            return res;
        }
    }
}
