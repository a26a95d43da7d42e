using System;
using System.IO;
using GameServerStandIn;
using UnityEngine;
using Zenject;

/// <summary>
///     Does Unity's part for the game and no more: the resource folder and the PlayerPrefs file,
///     the game server's stand-in on loopback with the flash vars pointing at it, the project
///     context with ProjectInstaller, the "app" scene's objects injected as scene injection does,
///     then the frames. Arguments: [frames to run, default until the window closes] [data folder].
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        var frames = args.Length > 0 ? int.Parse(args[0]) : int.MaxValue;
        var dataFolder = args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "restaurant-game");
        Directory.CreateDirectory(dataFolder);
        Application.persistentDataPath = dataFolder;
        PlayerPrefs.filePath = Path.Combine(dataFolder, "playerprefs.json");
        Resources.rootPath = Path.Combine(AppContext.BaseDirectory, "Resources");

        using (var server = GameServer.start(Resources.rootPath))
        {
            PlayerPrefs.SetString("FV_KEY", server.issueFlashVars());
            Debug.Log("game server stand-in: " + server.baseUrl);

            var container = new DiContainer();
            var context = new GameObject("ProjectContext");
            UnityEngine.Object.DontDestroyOnLoad(context);
            var installer = context.AddComponent<ProjectInstaller>();
            installer.Container = container;
            container.DefaultParent = context.transform;
            installer.InstallBindings();
            var tickables = container.ResolveAll<ITickable>();

            // The "app" scene, as the engine loads it and scene injection fills it.
            foreach (var path in new[] { "scenes/camera", "scenes/app" })
            {
                var prefab = Resources.Load<GameObject>(path);
                container.InstantiatePrefab(prefab).name = prefab.name;
            }

            for (var frame = 0; frame < frames; frame++)
            {
                PlayerLoop.Frame();
                foreach (var tickable in tickables)
                {
                    tickable.Tick();
                }
            }
        }
        return 0;
    }
}
