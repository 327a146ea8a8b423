/*
 * Turns the rabbit hunt into a two-player match on level 5 in which the players alternate. Each
 * accepted shot from DoNextShoot, or an expired 30-second timer, passes the turn to the other
 * player and shows a ready view with the new player's index. The getters expose the current
 * player, the timer and a score counter through the ChallengeGameModeLocalPK interface.
 */
using UnityEngine;



public class RabbitHuntGameMode_LocalPK : RabbitHuntGameMode, ChallengeGameModeLocalPK
{
    public int currentPlayerIndex = 0;//当前玩家
    private HunterGamePlayerScoreCounter hunterGamePlayerScoreCounter;


    private float singleShootReadyTime = 30;
    private float singleShootReadyTimeMax = 30f;

    public RabbitHuntGameMode_LocalPK(GameMgr gameMgr) : base(gameMgr)
    {

        hunterGamePlayerScoreCounter = new HunterGamePlayerScoreCounter(this);

    }
    public override void Start()
    {

        this.SetLevel(5);
        AddHuntGameView();
        gameMgr.transform.Find("HunterGameView_LocalPK").gameObject.SetActive(true);
        AddReadyView();
    }
    public override bool DoNextShoot()
    {
        // The turn passes only when the base mode accepts the next shot.
        bool res = base.DoNextShoot();
        if (res)
        {
            NextPlayerFinal();
        }
        return res;
    }
    #region 多出的
    private void AddReadyView()
    {
        GameObject obj = MonoBehaviour.Instantiate<GameObject>(Resources.Load<GameObject>("Prefabs/Views/PKGameReadyView_Challenge"));
        PKGameReadyView_Challenge ins = obj.GetComponent<PKGameReadyView_Challenge>();
        ins.currentPlayerIndex = currentPlayerIndex;
    }
    private void NextPlayerFinal()
    {
        NextPlayer();

        BanBowReady();

        AddReadyView();
    }
    private void NextPlayer()
    {
        currentPlayerIndex++;
        // Toggles between 0 and 1 and restarts the turn timer at 30 seconds.
        currentPlayerIndex %= 2;

        singleShootReadyTime = singleShootReadyTimeMax;
    }

    public override void Update()
    {
        base.Update();
        // The turn timer stops while the game is over or time counting is paused.
        if (gameMgr.gameOver || pauseTimeCounting)
        {
            return;
        }
        singleShootReadyTime -= Time.deltaTime;
        if (singleShootReadyTime <= 0)
        {
            ArmBow.ins.readyShoot();
            NextPlayerFinal();
        }
    }

    #endregion






    #region 继承接口
    public int GetCurrentPlayIndex()
    {
        return currentPlayerIndex;
    }

    public (float, float) GetSingleShootReadyTime()
    {
        return (singleShootReadyTime, singleShootReadyTimeMax);
    }

    public HunterGamePlayerScoreCounter getHunterGamePlayerScoreCounter()
    {
        return hunterGamePlayerScoreCounter;
    }
    #endregion
}
