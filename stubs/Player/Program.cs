// Stand-in for the host's part of the start: sets up the engine stand-in, registers scene "SplashScreen" as holding
// one GameObject with the game's SplashScreens, loads it and runs frames until Application.Quit or the given seconds.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Program
{
    static int Main(string[] args)
    {
        float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 20f;
        EngineLoop.RegisterScene("SplashScreen", scene => new GameObject("SplashScreens", typeof(SplashScreens)));
        SceneManager.LoadScene("SplashScreen");
        EngineLoop.RunUntil(() => EngineLoop.quitRequested, seconds);
        return 0;
    }
}
