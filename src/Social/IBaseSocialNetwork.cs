namespace Social
{
    /// <summary>
    /// The network with no service behind it (BaseSocialNetwork), bound apart from the active ISocialNetwork.
    /// </summary>
    public interface IBaseSocialNetwork
    {
    }
}
