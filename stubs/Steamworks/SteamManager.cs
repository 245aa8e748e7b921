// Stand-in for SteamManager (Steamworks.NET): reports whether Steam is up; here always, unless set off.
using UnityEngine;

/// <summary>
/// Steam is "initialized" by default so stats and achievements go to the in-memory
/// <see cref="Steamworks.SteamUserStats"/>; tests may switch it off. Back on at engine reset.
/// </summary>
public static class SteamManager
{
    static SteamManager()
    {
        EngineLoop.Resetting += () => Initialized = true;
    }

    public static bool Initialized { get; set; } = true;
}
