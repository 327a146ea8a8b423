/*
 * Runs a timed two-player target round: it tags each camera and crosshair with its side in Awake,
 * shows the distance picker in Start, and starts the 60-second countdown once a distance is
 * picked. Update refreshes the score, time and battery view every frame and, while the round runs,
 * counts down and opens the settle view at zero; the gameOver flag set there also stops HitTarget
 * from adding score. Other components reach the per-player camera, bow and crosshair through the
 * static ins and the Get methods, where any type other than FirstPlayer maps to player 2.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

//游戏主控制脚本
public class GameController : MonoBehaviour
{
    public bool debugInEditor = false;
    
    [Header("1P相关参数")]
    [SerializeField]
    private BowCameraDoublePlayer bowCameraDoublePlayer1P;

    [SerializeField]
    private ArmBowDoublePlayer armBowDoublePlayer1P;
    
    [Header("2P相关参数")]
    [SerializeField]
    private BowCameraDoublePlayer bowCameraDoublePlayer2P;

    [SerializeField]
    private ArmBowDoublePlayer armBowDoublePlayer2P;


    [Header("双人玩家准心")]
    public AimCrossHair[] aimCrossHairs;//玩家自己的准心
    private DoublePKGameView doublePKGameViewScript;//游戏UI界面

    #region 记录游戏进度
    /// <summary>
    /// Allocated in InitGame; the index is the playerIndex passed to HitTarget.
    /// </summary>
    [NonSerialized]
    public float[] scores;//2个玩家的分数
    [NonSerialized]
    public float time;//游戏倒计时

    [NonSerialized]
    public bool gameStart;//是否游戏开始状态
    [NonSerialized]
    public bool gameOver;//是否游戏结束状态

    [NonSerialized]
    public float targetDistance;//距离靶
    #endregion

    //射出的箭
    public GameObject arrowPrefab;
    public GameObject arrowSecondPrefab;

    public static GameController ins;

    #region 初始化和启动
    /// <summary>
    /// Tags each camera and crosshair with its side before any Start runs.
    /// </summary>
    private void Awake()
    {
        ins = this;
        var runPlatform = UnityEngine.Application.platform;
    
        bowCameraDoublePlayer1P.playerType = PlayerType.FirstPlayer;
        bowCameraDoublePlayer2P.playerType = PlayerType.SecondPlayer;   
        
        aimCrossHairs[0].playerType = PlayerType.FirstPlayer;
        aimCrossHairs[1].playerType = PlayerType.SecondPlayer;   
    }

    void Start()
    {
        SimulateMouseController.ins?.RemoveOpenLocker("NotGame");

        AudioMgr.Init();    //初始化音频

        InitGame();     //初始化游戏数据
        InitDistanceSelectView();//初始化选择距离场景
        SetDisplayDistanceSelectView(true);

        // The view is created at the end of Start; RefreshRender in Update dereferences it every
        // frame.
        GameObject doublePKGameView = Resources.Load<GameObject>("DoublePKGameView");
        this.doublePKGameViewScript = GameObject.Instantiate(doublePKGameView).GetComponent<DoublePKGameView>();
    }

    void Update()
    {
        RefreshRender();    //更新一些UI界面
        if (gameStart && !gameOver)     //游戏开始且不结束
        {
            //计时器
            if (time > 0)
            {
                // Time can dip below zero by one frame's delta; the next frame clamps it to 0 and
                // ends the round.
                time -= Time.deltaTime;
            }
            else
            {
                time = 0;
                gameOver = true;
                // Reached once per round, because gameOver blocks this branch on later frames.
                transform.Find("PKGameSettleView").gameObject.SetActive(true);
            }
        }
    }

    #endregion

    #region 游戏逻辑实现
    /// <summary>
    /// 击中靶
    /// </summary>
    /// <param name="score">符环数</param>
    /// <param name="playerIndex">玩家序号</param>
    public void HitTarget(float score, int playerIndex = -1)
    {
        // Score counts only while the round runs; the default playerIndex of -1 records nothing.
        if (gameStart && !gameOver)
        {
            //击中记录
            if (playerIndex >= 0)
            {
                scores[playerIndex] += score;
                
                // Create skips scores of zero or less, so misses add no popup.
                HitTargetNumberNew.Create(score, playerIndex);//弹出一个击中提示文本
            }
        }
    }
    /// <summary>
    /// 初始化选择距离场景
    /// </summary>
    void InitDistanceSelectView() {
        // Single-point mode with no screen point type while the distance picker is shown;
        // HandleSelectDistance switches to half-screen points for the match.
        InfraredDemo._ins?.SetSinglePoint(true, ScreenPointTypeEnum.None);
        transform.Find("DistanceSelectView").GetComponent<DistanceSelectView>().OnClickSelectDistance = HandleSelectDistance;
    }
    /// <summary>
    /// 设置选择距离界面可视
    /// </summary>
    public void SetDisplayDistanceSelectView(bool active) {
        transform.Find("DistanceSelectView").gameObject.SetActive(active);
    }

    /// <summary>
    /// 选择距离靶后
    /// </summary>
    public void HandleSelectDistance(float distance) {
        InfraredDemo._ins?.SetSinglePoint(false, ScreenPointTypeEnum.HalfScreen);
        SetDisplayDistanceSelectView(false);
        this.targetDistance = distance;
        // Every TargetBodyNew in the scene gets the chosen distance before the round starts.
        var targetBodys = FindObjectsOfType<TargetBodyNew>();
        foreach(var targetBody in targetBodys){
            targetBody.SetDistance(distance);
        }
        StartGame();
    }
    /// <summary>
    /// 初始化游戏
    /// </summary>
    public void InitGame()
    {
        scores = new float[2];
        time = 60f;
        gameStart = false;
        gameOver = false;
        // Arrows and last-hit markers left from a previous round are removed or hidden.
        foreach (var arrowObj in FindObjectsOfType<ArrowNew2>())
        {
            if (arrowObj && arrowObj.gameObject)
            {
                Destroy(arrowObj.gameObject);
            }
        }
        foreach (var pointSignObj in FindObjectsOfType<PointSignLastHitNew>())
        {
            if (pointSignObj)
            {
                pointSignObj.Hide();
            }
        }

        armBowDoublePlayer1P.readyShoot();
        armBowDoublePlayer2P.readyShoot();
    }

    /// <summary>
    /// 开始游戏
    /// </summary>
    public void StartGame()
    {
        gameStart = true;
    }
    #endregion

    #region 画面相关更新

    /// <summary>
    /// 更新界面显示
    /// </summary>
    void RefreshRender()
    {
        doublePKGameViewScript.setTime(this.GetTimeStr(time));
        doublePKGameViewScript.setScore1P((float)Math.Round(scores[0], CommonConfig.ringsPrecision));
        doublePKGameViewScript.setScore2P((float)Math.Round(scores[1], CommonConfig.ringsPrecision));
        if (DeviceBatteryView.ins)
        {
            doublePKGameViewScript.setBattery1P(DeviceBatteryView.ins.batteryValue);
        }
        // Player 2's battery is shown only once BluetoothAim reports a value above 0.
        if (BluetoothAim.ins && BluetoothAim.ins.get2PBattery() > 0)
        {
            doublePKGameViewScript.setBattery2P(BluetoothAim.ins.get2PBattery());
        }
    }

    /// <summary>
    /// 获取时间格式
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    string GetTimeStr(float time)
    {
        // Seconds are rounded up, e.g. 59.2 gives 60 and shows as 01 : 00, and 0.4 shows as 00 :
        // 01.
        int iTime = (int)Mathf.Ceil(time);//向上取整：可视化时间0,代表时间min在[0，1）之间
        string timeStr = "";
        int min = iTime / 60;
        if (min < 10)
        {
            timeStr += 0.ToString();
        }
        timeStr += min.ToString();
        timeStr += " : ";
        int sec = iTime % 60;
        if (sec < 10)
        {
            timeStr += 0.ToString();
        }
        timeStr += sec.ToString();
        return timeStr;
    }
    #endregion

    public BowCameraDoublePlayer GetBowCameraDoublePlayer(PlayerType playerType)
    {
        Debug.Log("GetBowCameraDoublePlayer:" + playerType);
        if(playerType == PlayerType.FirstPlayer){
            return this.bowCameraDoublePlayer1P;
        }
        return this.bowCameraDoublePlayer2P;    
    }

    public ArmBowDoublePlayer GetArmBowDoublePlayer(PlayerType playerType)
    {
        if(playerType == PlayerType.FirstPlayer){
            return this.armBowDoublePlayer1P;
        }
        return this.armBowDoublePlayer2P;  
    }
    public AimCrossHair GetAimCrossHair(PlayerType playerType)
    {
        if(playerType == PlayerType.FirstPlayer){
            return this.aimCrossHairs[0];
        }
        return this.aimCrossHairs[1];  
    }
}
