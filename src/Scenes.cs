/// <summary>
/// Holds the string names of the app, menu, game and intro scenes.
/// </summary>
public class Scenes {
    public const string app = "app";
    public const string menu = "menu";
    public const string game = "game";
    public const string intro = "intro";
}
