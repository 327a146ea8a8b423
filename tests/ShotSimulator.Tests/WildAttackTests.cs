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

    // A trigger pull releases the bow's arrow; what the physics engine does when it flies into the monster's collider.
    static void ShootAt(PlayerRun run, Collider collider)
    {
        run.Type("frames 61");
        DeviceRun.Shoot(run);
        var arrow = UnityEngine.Object.FindObjectOfType<WildAttack.Arrow>();
        Assert.NotNull(arrow);
        arrow.gameObject.SendMessage("OnTriggerEnter", collider);
    }

    // From Home: the tables load and the stage starts; the monster standing by the flag falls to one arrow, and the end
    // of its death animation (ResetEnemy: the stand-in animator plays no states) starts stage one. Each arrow takes one
    // hp (one armour layer); the last one kills and scores the monster's points.
    [Fact]
    public void AMonsterShotByTheBowIsKilledAndScored()
    {
        using var run = DeviceRun.Home("wild01", bow: true);
        DeviceRun.Play(run, "LevelWildAttack", "WildAttack");
        run.Until(() => GameMananger.GetInstance().HP == 10);
        var game = GameMananger.GetInstance();
        var flag = Assert.Single(EnemyManager.GetInstance().enemyList);
        ShootAt(run, flag.GetComponentInChildren<CapsuleCollider>());
        flag.ResetEnemy();
        run.Until(() => ProcessManager.GetInstance().CurrLevel == 1 && EnemyManager.GetInstance().enemyList.Count == 3);
        var monster = EnemyManager.GetInstance().enemyList.First(e => e.transform.Find("ArmorTrans/Armor0").gameObject.activeSelf);
        ShootAt(run, monster.GetComponentInChildren<SphereCollider>());
        Assert.False(monster.transform.Find("ArmorTrans/Armor0").gameObject.activeSelf);
        Assert.Equal(0, game.TotalScore);
        ShootAt(run, monster.GetComponentInChildren<CapsuleCollider>());
        Assert.Equal(20, game.TotalScore);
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
