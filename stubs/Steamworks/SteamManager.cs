// Stand-in for the Steamworks.NET SteamManager sample: starts the stand-in Steam client; Initialized is true once it runs.
using UnityEngine;
using Steamworks;

public class SteamManager : MonoBehaviour
{
    public static bool Initialized => SteamAPI.IsInitialized || SteamAPI.Init();

    void Awake() { if (!SteamAPI.IsInitialized) SteamAPI.Init(); }
    void Update() { SteamAPI.RunCallbacks(); }
}
