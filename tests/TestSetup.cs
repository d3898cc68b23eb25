using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace Tests
{
    static class TestSetup
    {
        // Saves and PlayerPrefs of a test run go to a fresh folder unless the run names one.
        [ModuleInitializer]
        internal static void UseTemporaryDataDir()
        {
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_DATA_DIR")))
                Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")));
        }
    }
}
