using System.Collections;
using System.Collections.Generic;
using Engine.Cache;
using externalLib;
using UnityEngine;

namespace Engine.DataUpdater
{
    public interface IDataUpdater
    {
        AsyncProcess update();
        void restoreAll();
        void setServerUrl(string url);
        string logsUrl { get; }
        string installsUrl { get; }
        string[] testerAccounts { get; }
    }

    /// <summary>
    ///     Keeps the game's data files (the XMLs, the texts and the settings file) up to date in the
    ///     file cache. The config names the files; each is fetched with GET &lt;server url&gt;&lt;name&gt;
    ///     and its reply body is the file. Nothing is written unless every file arrives, so a failed
    ///     update keeps the files there were. The URLs and tester accounts come from the settings
    ///     file, a JSON object {"logsUrl", "installsUrl", "testerAccounts": [...]}.
    /// </summary>
    public class DataUpdater : IDataUpdater
    {
        private readonly IFileCache _fileCache;
        private readonly ICoroutineHost _coroutineHost;
        private readonly ILog _log;
        private readonly List<string> _files;
        private readonly string _settingsFile;

        private string _serverUrl;

        public DataUpdater(string configName, IResourceManager resourceManager, IFileCache fileCache,
            ICoroutineHost coroutineHost, ILog log)
        {
            _fileCache = fileCache;
            _coroutineHost = coroutineHost;
            _log = log;
            var config = Utils.loadObjectFromJson<UpdatableFiles>(configName, resourceManager);
            _settingsFile = config.settings;
            _files = new List<string> { config.settings };
            _files.AddRange(config.files);
        }

        public string logsUrl
        {
            get { return settings().logsUrl; }
        }

        public string installsUrl
        {
            get { return settings().installsUrl; }
        }

        public string[] testerAccounts
        {
            get { return settings().testerAccounts; }
        }

        /// <summary>
        /// The names of the files are appended to it as they are, so it ends with "/".
        /// </summary>
        public void setServerUrl(string url)
        {
            _serverUrl = url;
        }

        /// <summary>
        /// Ends with error set when there is no server url or a file does not arrive.
        /// </summary>
        public AsyncProcess update()
        {
            var process = new AsyncProcess();
            if (string.IsNullOrEmpty(_serverUrl))
            {
                _log.logError("data update: no server url");
                process.error = "no server url";
                process.isDone = true;
                return process;
            }
            _coroutineHost.StartCoroutine(download(process));
            return process;
        }

        /// <summary>
        /// Drops the updated copies, so the shipped ones are served again.
        /// </summary>
        public void restoreAll()
        {
            foreach (var name in _files)
            {
                _fileCache.deleteFile(name);
            }
        }

        private IEnumerator download(AsyncProcess process)
        {
            var texts = new string[_files.Count];
            for (int i = 0; i < _files.Count; i++)
            {
                using (var www = new WWW(_serverUrl + _files[i]))
                {
                    while (!www.isDone && string.IsNullOrEmpty(www.error))
                    {
                        process.progress = (i + www.progress) / _files.Count;
                        yield return null;
                    }
                    if (!string.IsNullOrEmpty(www.error))
                    {
                        _log.logErrorFormat("data update failed: {0}{1}: {2}", _serverUrl, _files[i], www.error);
                        process.error = www.error;
                        process.isDone = true;
                        yield break;
                    }
                    texts[i] = www.text;
                }
            }
            for (int i = 0; i < _files.Count; i++)
            {
                _fileCache.setText(_files[i], texts[i]);
            }
            process.progress = 1;
            process.isDone = true;
        }

        private Settings settings()
        {
            return Json.ToObject<Settings>(_fileCache.getText(_settingsFile));
        }

        private class UpdatableFiles
        {
            public string settings;
            public string[] files;
        }

        private class Settings
        {
            public string logsUrl;
            public string installsUrl;
            public string[] testerAccounts;
        }
    }
}
