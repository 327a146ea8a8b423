using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Driver of scenes Game and GameChallenge: builds the mode that gameType names, runs it each
/// frame, and holds the pause lockers, the game-over flag, the first-game guides and the play
/// record.
/// </summary>
public class GameMgr : MonoBehaviour
{
    /// <summary>
    /// Set by the menus before the scene loads: 1 time limit, 2/9 local/online PK archery, 3/4/5
    /// rabbit/pheasant/wolf hunt, 6/7/8 their local PK, 10/11/12 their online PK; any other
    /// value builds the test mode.
    /// </summary>
    public static int gameType = 0;
    /// <summary>The type picked on the home carousel, read by the role and mode selection.</summary>
    public static int judgmentGameType = 0;
    /// <summary>The device guide's trial game: a scoring hit goes back to the device screen.</summary>
    public static bool bNavBack = false;
    /// <summary>The time-limit game offers the distance choice; the trial game turns it off.</summary>
    public static bool bShowDistance = true;
    /// <summary>The time-limit game runs without its clock.</summary>
    public static bool turnOffTimer = false;
    /// <summary>Shots keep the last arrow speed instead of the sensor's.</summary>
    public static bool debugInEditor = false;

    public static GameMgr ins;

    public GameMode gameMode;
    [System.NonSerialized] public bool gameOver;
    public UserGameAnalyse userGameAnalyse;

    HashSet<object> gamePauseLockers = new HashSet<object>();
    public bool gamePause
    {
        get
        {
            return gamePauseLockers.Count > 0;
        }
    }

    /// <summary>
    /// The scenes are built one unit to the metre (targets at 10-70 units read 10-70 M, gravity is
    /// the real one), so a real size or speed is its game size.
    /// </summary>
    const float gameSizePerMetre = 1f;
    public static float RealSizeToGameSize(float realSize)
    {
        return realSize * gameSizePerMetre;
    }

    void Awake()
    {
        ins = this;
        userGameAnalyse = new UserGameAnalyse(gameType);
        // Built here so the bow and arrows find the mode from their own Start on. The bow camera
        // under this object wakes after it, and the online mode takes it at once.
        BowCamera.ins = GetComponentInChildren<BowCamera>();
        gameMode = CreateGameMode();
    }

    GameMode CreateGameMode()
    {
        switch (gameType)
        {
            case 1: return new TimeLimitGameMode(this);
            case 2: return new PKGameMode(this);
            case 9: return new PKGameMode_OnlinePK(this);
            case 3: return new RabbitHuntGameMode(this);
            case 4: return new YejiHuntGameMode(this);
            case 5: return new WolfHuntGameMode(this);
            case 6: return new RabbitHuntGameMode_LocalPK(this);
            case 7: return new YejiHuntGameMode_LocalPK(this);
            case 8: return new WolfHuntGameMode_LocalPK(this);
            case 10: return new RabbitHuntGameMode_OnlinePK(this);
            case 11: return new YejiHuntGameMode_OnlinePK(this);
            case 12: return new WolfHuntGameMode_OnlinePK(this);
            default: return new GameModeTest(this);
        }
    }

    void Start()
    {
        SimulateMouseController.ins?.RemoveOpenLocker("NotGame");
        AudioMgr.Init();
        // A retry reloads the scene straight into a level, without the picker that plays it.
        if (AudioMgr.bNeedPlayStartAudio)
        {
            AudioMgr.bNeedPlayStartAudio = false;
            AudioMgr.ins.PlayStartAudioByGameType();
        }
        gameMode.Start();
        StartGameRuleGuide();
    }

    void Update()
    {
        // The mode's clock and turn timers stop while a locker is held; its per-frame sync and
        // display work goes on.
        if (!gamePause)
        {
            gameMode.Update();
        }
        gameMode.FrameUpdate();
    }

    void OnDestroy()
    {
        if (ins == this)
        {
            ins = null;
        }
        // The trial game hides the distance choice for that one game only.
        bShowDistance = true;
    }

    public void StopGame()
    {
        gameOver = true;
    }

    public void addLockerForGamePause(object o)
    {
        gamePauseLockers.Add(o);
    }

    public void removeLockerForGamePause(object o)
    {
        gamePauseLockers.Remove(o);
    }

    #region 首次游戏引导
    // The user's guide bits (0 is the home tip): 1 the time-limit rules, 2 the PK rules, 3 the
    // calibration of a 9-axis device, the only kind that has any. A game that has rules shows
    // them first; the calibration guide follows.
    int GameRuleGuideIndex()
    {
        return gameType == 1 ? 1 : 2;
    }

    const int deviceCalibrateGuideIndex = 3;

    void StartGameRuleGuide()
    {
        if ((gameType == 1 || gameType == 2 || gameType == 9) && !LoginMgr.myUserInfo.IsGuideFinish(GameRuleGuideIndex()))
        {
            GameRuleView.Create();
        }
        else
        {
            StartDeviceCalibrateGuide();
        }
    }

    /// <summary>
    /// Called whenever the rule view closes; only the first close of the guide moves on.
    /// </summary>
    public void FinishGameRuleGuide()
    {
        if (LoginMgr.myUserInfo.IsGuideFinish(GameRuleGuideIndex()))
        {
            return;
        }
        LoginMgr.myUserInfo.SaveGuideFinish(GameRuleGuideIndex());
        StartDeviceCalibrateGuide();
    }

    void StartDeviceCalibrateGuide()
    {
        if (!LoginMgr.myUserInfo.IsGuideFinish(deviceCalibrateGuideIndex) && AimHandler.ins && AimHandler.ins.bRuning9Axis())
        {
            DeviceCalibrateView.Create();
        }
    }

    public void FinishDeviceCalibrateGuide()
    {
        LoginMgr.myUserInfo.SaveGuideFinish(deviceCalibrateGuideIndex);
    }
    #endregion
}
