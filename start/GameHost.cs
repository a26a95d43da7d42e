using System;
using System.Collections.Generic;
using System.IO;
using GameServerStandIn;
using UnityEngine;
using Zenject;

/// <summary>
///     Unity's part for the game: the resource folder and the PlayerPrefs file, the game server's
///     stand-in on loopback with the flash vars pointing at it, the project context with
///     ProjectInstaller, the "app" scene's objects injected as scene injection does, and the
///     frames (the frame loop, then every ITickable, as Zenject's TickableManager does).
/// </summary>
public class GameHost : IDisposable
{
    public readonly GameServer server;
    public readonly DiContainer container;
    private readonly List<ITickable> _tickables;

    /// <param name="serverSetUp">a test's own settings of the server stand-in, made before it issues the flash vars</param>
    public GameHost(string dataFolder, Action<GameServer> serverSetUp = null)
    {
        Directory.CreateDirectory(dataFolder);
        Application.persistentDataPath = dataFolder;
        PlayerPrefs.filePath = Path.Combine(dataFolder, "playerprefs.json");
        Resources.rootPath = Path.Combine(AppContext.BaseDirectory, "Resources");

        server = GameServer.start(Resources.rootPath);
        serverSetUp?.Invoke(server);
        PlayerPrefs.SetString("FV_KEY", server.issueFlashVars());
        Debug.Log("game server stand-in: " + server.baseUrl);

        container = installProject();
        _tickables = container.ResolveAll<ITickable>();

        foreach (var path in new[] { "scenes/camera", "scenes/app" })
        {
            var prefab = Resources.Load<GameObject>(path);
            container.InstantiatePrefab(prefab).name = prefab.name;
        }
    }

    /// <summary>
    /// The project context: a container with ProjectInstaller's bindings, its objects kept across
    /// scene loads, what is bound NonLazy built at once.
    /// </summary>
    public static DiContainer installProject()
    {
        var container = new DiContainer();
        var context = new GameObject("ProjectContext");
        UnityEngine.Object.DontDestroyOnLoad(context);
        var installer = context.AddComponent<ProjectInstaller>();
        installer.Container = container;
        container.DefaultParent = context.transform;
        installer.InstallBindings();
        container.ResolveRoots();
        return container;
    }

    public void frame()
    {
        PlayerLoop.Frame();
        foreach (var tickable in _tickables)
        {
            tickable.Tick();
        }
    }

    /// <summary>
    /// Runs frames until the condition holds; false when maxFrames pass first.
    /// </summary>
    public bool runUntil(Func<bool> condition, int maxFrames = 3000)
    {
        for (var i = 0; i < maxFrames; i++)
        {
            if (condition())
            {
                return true;
            }
            frame();
        }
        return condition();
    }

    public void Dispose()
    {
        server.stop();
    }
}
