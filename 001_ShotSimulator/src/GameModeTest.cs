/*
 * Plain test mode: in the scene "Game" it registers the target body as a valid target for the bow
 * at distance 70, and each hit shows a floating score number.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class GameModeTest : GameMode {
    public GameModeTest(GameMgr gameMgr) : base(gameMgr) {
        if (SceneManager.GetActiveScene().name == "Game") {
            var targetBody = GameObject.Find("GameArea/TargetObject/TargetBody").GetComponent<TargetBody>();
            GameObject.FindObjectOfType<ArmBow>().validTargets.Add(targetBody);
            targetBody.SetDistance(70);
        }
    }

    public override void HitTarget(float score) {
        HitTargetNumber.Create(score);
    }
}
