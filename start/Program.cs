using System;
using System.IO;
using System.Threading;

/// <summary>
///     Starts the game: `dotnet run --project start [frames] [data folder]`. Without a frame count
///     it runs at 30 frames a second until stopped; the log goes to the console.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        var frames = args.Length > 0 ? int.Parse(args[0]) : int.MaxValue;
        var dataFolder = args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "restaurant-game");
        using (var host = new GameHost(dataFolder))
        {
            for (var frame = 0; frame < frames; frame++)
            {
                host.frame();
                if (args.Length == 0)
                {
                    Thread.Sleep(33);
                }
            }
        }
        return 0;
    }
}
