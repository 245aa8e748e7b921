// Stand-in for SteamManager (Steamworks.NET): reports whether Steam is up; here always.
/// <summary>
/// Steam is "initialized", so stats and achievements go to the in-memory
/// <see cref="Steamworks.SteamUserStats"/>.
/// </summary>
public static class SteamManager
{
    public static bool Initialized => true;
}
