using System;
using System.IO;
using UnityEngine;
using Xunit;

// The stand-ins keep global state (the frame loop, PlayerPrefs), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    ///     Base of every test: a fresh frame loop and an empty PlayerPrefs file of its own.
    /// </summary>
    public abstract class TestBase : IDisposable
    {
        protected readonly string _folder;

        protected TestBase()
        {
            PlayerLoop.Reset();
            _folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_folder);
            Application.persistentDataPath = _folder;
            PlayerPrefs.filePath = Path.Combine(_folder, "playerprefs.json");
            Application.openedUrls.Clear();
        }

        public virtual void Dispose()
        {
            PlayerLoop.Reset();
            Directory.Delete(_folder, true);
        }
    }
}
