using UnityEngine;
using UnityEngine.UI;
using WildAttack;
using Xunit;

namespace ShotSimulator.Tests;

public class WildAttackTests : IClassFixture<GameServerFixture>
{
    // Loads the scene and runs a second of frames and on until GameEnter has read the tables (from
    // files, as a web request) and set the game up.
    static GameMananger Load()
    {
        Player.Scenes.Register();
        EngineHost.LoadScene("WildAttack");
        EngineHost.RunFrames(61);
        for (int i = 0; i < 3000 && GameMananger.GetInstance().HP == 0; i++) EngineHost.RunFrame();
        return GameMananger.GetInstance();
    }

    // The tables load and the stage starts; the monster standing by the flag, straight ahead, falls to the first arrow once
    // its birth has played, and its death starts stage one. That stage's monsters walk their paths to the gate, straight
    // ahead too: each arrow that meets one takes an armour layer or its life, and a kill scores for the player who shot it.
    static GameMananger KillAMonster(PlayerRun run, string device)
    {
        run.Until(() => GameMananger.GetInstance().HP == 10);
        var flag = Assert.Single(EnemyManager.GetInstance().enemyList);
        run.Until(() => flag.GetComponentInChildren<CapsuleCollider>().enabled);
        DeviceRun.Shoot(run, device, 60);
        run.Until(() => ProcessManager.GetInstance().CurrLevel == 1);
        var game = GameMananger.GetInstance();
        Assert.Equal(0, game.TotalScore + game.TotalScore_2P);
        for (int shot = 0; shot < 20 && game.TotalScore + game.TotalScore_2P == 0; shot++) DeviceRun.Shoot(run, device, 60);
        return game;
    }

    [Fact]
    public void AMonsterShotByTheBowIsKilledAndScored()
    {
        using var run = DeviceRun.Home("wild01", bow: true);
        DeviceRun.Play(run, "LevelWildAttack", "WildAttack");
        Assert.True(KillAMonster(run, DeviceRun.Device).TotalScore > 0);
        run.Type("scene Home"); // the scene unloads: the game lets go of the bow's aim
        run.AssertNoErrors();
    }

    // The two-player scene, which no code loads (the editor plays it): the second player's gun, paired through the device
    // screens beside the first player's bow, shoots the second bow, and its kill scores for the second player.
    [Fact]
    public void InTheTwoPlayerSceneTheSecondPlayersKillScoresForThem()
    {
        const string second = "BluetoothLE#MiniGame2-A1B2C3D4E529";
        using var run = DeviceRun.Home("wild02", bow: true);
        run.Type("device " + second + " Pistol M9", "click IconConnect", "click SECOND_PLAYER/btnBg", "click Connect1Parent/Gun", "click SmartGunView/PistolM9", "click btnConnect");
        run.Until(() => BluetoothAim.ins.getValsaNiaHelper2P() && BluetoothAim.ins.getValsaNiaHelper2P().GetBluetoothStatus() == BelraLio.BluetoothStatusEnum.Connected);
        run.Type("click SmartGunView/BtnBack", "click DeviceViewInfrared/BtnBack", "scene WildAttackDouble");
        var game = KillAMonster(run, second);
        Assert.Equal(0, game.TotalScore);
        Assert.True(game.TotalScore_2P > 0);
        run.AssertNoErrors();
    }

    // In touch mode a finger dragged to the right turns the crosshair to the right.
    [Fact]
    public void TouchDragTurnsTheCrossHair()
    {
        using var env = new GameEnv();
        BowCamera.isTouchMode = true;
        try
        {
            Load();
            var crossHair = GameObject.Find("CrossHairTrans").transform;
            EngineHost.SetTouch(0, new Vector2(900, 500));
            EngineHost.RunFrame();
            EngineHost.SetTouch(0, new Vector2(1200, 500));
            EngineHost.RunFrame();
            Assert.InRange(crossHair.eulerAngles.y, 274f, 276f);
            EngineHost.EndTouch(0);
            EngineHost.RunFrame();
            env.AssertNoErrors();
        }
        finally
        {
            BowCamera.isTouchMode = false;
        }
    }
}
