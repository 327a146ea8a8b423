using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace ShotSimulator.Tests
{
    public class BootTests
    {
        // The boot job: GameBootListener and Entry, started as the Player starts them, open Login without a
        // kept login token and Home with one.
        [Theory]
        [InlineData("", "Login")]
        [InlineData("1&token&ws://127.0.0.1:1/business", "Home")]
        public void EntryOpensLoginOrHomeByToken(string token, string scene)
        {
            using Engine engine = new Engine();
            if (token.Length > 0) PlayerPrefs.SetString("LoginToken", token);
            Scenes.Register();
            EngineHost.Start("Entry", typeof(Entry).Assembly);
            for (int i = 0; i < 300 && SceneManager.GetActiveScene().name == "Entry"; i++) EngineHost.RunFrame();
            Assert.Equal(scene, SceneManager.GetActiveScene().name);
        }
    }
}
