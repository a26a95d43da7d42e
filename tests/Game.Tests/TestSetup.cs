using System;
using System.IO;
using System.Reflection;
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
            clearStaticEvents();
            _folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_folder);
            Application.persistentDataPath = _folder;
            PlayerPrefs.filePath = Path.Combine(_folder, "playerprefs.json");
            Application.openedUrls.Clear();
            UniClipboard.SetText(string.Empty);
        }

        /// <summary>
        /// A new process starts with no handler on the game's static events; handlers left by an
        /// earlier test's game would reach its destroyed objects.
        /// </summary>
        private static void clearStaticEvents()
        {
            foreach (var type in typeof(app.Game).Assembly.GetTypes())
            {
                foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (typeof(Delegate).IsAssignableFrom(field.FieldType) && !field.IsInitOnly && !field.IsLiteral && !type.ContainsGenericParameters)
                    {
                        field.SetValue(null, null);
                    }
                }
            }
        }

        /// <summary>The errors and exceptions logged while action runs.</summary>
        protected static System.Collections.Generic.List<string> errorsLoggedBy(Action action)
        {
            var errors = new System.Collections.Generic.List<string>();
            Application.LogCallback onLog = (text, stack, type) =>
            {
                if (type == LogType.Exception || type == LogType.Error)
                {
                    errors.Add(text);
                }
            };
            Application.logMessageReceived += onLog;
            try
            {
                action();
            }
            finally
            {
                Application.logMessageReceived -= onLog;
            }
            return errors;
        }

        public virtual void Dispose()
        {
            PlayerLoop.Reset();
            Directory.Delete(_folder, true);
        }
    }
}
