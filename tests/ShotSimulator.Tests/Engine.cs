using UnityEngine;

namespace ShotSimulator.Tests
{
    // Shared engine setup: `using var engine = new Engine();` gives a new run of the player (no object of an earlier
    // test is left, DontDestroyOnLoad ones included), a fresh PersistentDataPath (so fresh PlayerPrefs),
    // AssetsFolder = the repo's Assets/, and an empty scene; Dispose ends the run.
    // Unless GameServerFixture has set it, the setting GAME_SERVER_URL points at a closed port of 127.0.0.1, so
    // the game's server calls fail at once and none goes to an address that the code names.
    public sealed class Engine : IDisposable
    {
        public static readonly string RepoRoot = FindRepoRoot();

        public const string NoServer = "http://127.0.0.1:1";

        public readonly string DataPath = Directory.CreateTempSubdirectory("shotsim-").FullName;

        public Engine()
        {
            EngineHost.AssetsFolder = Path.Combine(RepoRoot, "Assets");
            EngineHost.PersistentDataPath = DataPath;
            if (Environment.GetEnvironmentVariable("GAME_SERVER_URL") == null) Environment.SetEnvironmentVariable("GAME_SERVER_URL", NoServer);
            EngineHost.Reset();
        }

        public void Dispose()
        {
            EngineHost.Reset();
            Directory.Delete(DataPath, true);
        }

        // From this source file's path, as the test assembly may be built outside the repo (--artifacts-path).
        static string FindRepoRoot([System.Runtime.CompilerServices.CallerFilePath] string file = "")
        {
            string dir = Path.GetDirectoryName(file);
            while (!File.Exists(Path.Combine(dir, "ShotSimulator.slnx"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }
    }
}
