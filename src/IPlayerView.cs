/// <summary>
/// A map view of the player's marker (TPlayerView, TAutobusView), driven by the TPlayer's change
/// events once connected.
/// </summary>
public interface IPlayerView
{
    void connect(TPlayer player);
}
