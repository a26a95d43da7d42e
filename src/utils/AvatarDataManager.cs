namespace utils
{
    /// <summary>
    /// Avatars of social users. The message views import it under the alias NoAvatar and use no
    /// member of it yet.
    /// </summary>
    public static class AvatarDataManager
    {
    }
}
