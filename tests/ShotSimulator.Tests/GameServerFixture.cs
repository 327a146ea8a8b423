using System.Diagnostics;
using System.Text.RegularExpressions;

namespace ShotSimulator.Tests
{
    // Runs the stand-in game server (stubs/GameServer, built beside the tests) on a free port of 127.0.0.1 and
    // points the client's server URLs at it through the setting GAME_SERVER_URL; stops it on Dispose.
    // Use: `public class MyTests : IClassFixture<GameServerFixture>` (Url is http://127.0.0.1:<port>).
    // WaitForLine reads its output, where it logs each request and "sends" phone and email codes.
    public sealed class GameServerFixture : IDisposable
    {
        readonly Process server;
        readonly List<string> lines = new List<string>();
        int read;

        public string Url { get; }

        public GameServerFixture()
        {
            ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "GameServer.dll"));
            start.ArgumentList.Add("--port");
            start.ArgumentList.Add("0");
            server = Process.Start(start);
            // Its first line says where it listens, once it does.
            string first = server.StandardOutput.ReadLine() ?? "";
            Url = Regex.Match(first, @"http://127\.0\.0\.1:\d+").Value;
            if (Url.Length == 0)
            {
                Dispose();
                throw new InvalidOperationException("GameServer did not start: " + first);
            }
            Task.Run(() =>
            {
                for (string line; (line = server.StandardOutput.ReadLine()) != null;)
                {
                    lock (lines)
                    {
                        lines.Add(line);
                        Monitor.PulseAll(lines);
                    }
                }
            });
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", Url);
        }

        // The next line of its output (after those already returned) that matches the pattern, waiting up to 10 s.
        public Match WaitForLine(string pattern)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(10);
            lock (lines)
            {
                while (true)
                {
                    while (read < lines.Count)
                    {
                        Match match = Regex.Match(lines[read++], pattern);
                        if (match.Success) return match;
                    }
                    TimeSpan left = end - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero || !Monitor.Wait(lines, left)) throw new TimeoutException("GameServer wrote no line matching " + pattern);
                }
            }
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", Engine.NoServer);
            server.Kill(true);
            server.WaitForExit();
            server.Dispose();
        }
    }
}
