/*
 * Runs one timed level of a target-shooting round: it picks the level config from the active
 * scene, counts down its total time, spawns each configured wave of targets and advances to the
 * next wave only after every target of the current one reports its destruction. Shots pass through
 * a fire-rate throttle and a clip count that the bullet icons and font.Clip mirror. The wave's
 * Move controller places the targets and, if it implements IUpdate, is ticked from Update. Score
 * changes refresh the top score text at once. When time runs out or the waves are exhausted, the
 * results panel shows hits, rounds used, hit rate and a grade image, and the score is uploaded
 * once.
 */
using AimTool;
using BelraLio;
using SpineSimpleAPI;
using DG.Tweening;
using HyperspaceGame;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using TMPro;
using VelnoVel;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine.AI;

public class GeneratingTarget : MonoBehaviour
{
    /// <summary>
    /// Static handle to the scene's instance, assigned in Awake and cleared before leaving for the
    /// Home scene; Move reads it to get the canvas size.
    /// </summary>
    public static GeneratingTarget gm { get; set; }

    public GameObject target;
    public float minTimeBetweenEvents { get => _minTimeBetweenEvents; set => _minTimeBetweenEvents = value; }
    public float maxTimeBetweenEvents { get => _maxTimeBetweenEvents; set => _maxTimeBetweenEvents = value; }
    private float _minTimeBetweenEvents = 1f;
    private float _maxTimeBetweenEvents = 3f;

    public Transform UI;

    public TextMeshProUGUI scoreUI;
    public TextMeshProUGUI scoreUI1;
    public Text countDownUI;
    public TextMeshProUGUI clipsizeUI;
    public TextMeshProUGUI hitCountUI;
    public TextMeshProUGUI shootRate;

    public GameObject GameOver;
    public Score scoreCom;
    public Score scoreCom1;
    public Score scoreSprite;

    public GameObject Miss;

    public Image grade;

    public Transform tp;
    /// <summary>
    /// Setting the score always redraws TopScore through ShowScore, so code that writes _score
    /// directly skips that refresh.
    /// </summary>
    public int score
    {
        get
        {
            return _score;
        }
        set
        {
            _score = value;
            ShowScore();
        }
    }
    private int _score;
    public GameObject bulletNull;

    /// <summary>
    /// Rounds per full clip: 30 when a connected rifle-type aim device is detected in Awake, 15
    /// otherwise.
    /// </summary>
    private int BulletCount = 15;
    public Sprite bulletHalf;
    public Sprite bulletFull;

    public GameObject[] bulletImages;
    private bool isThirtyBulletMode;
    public bool stop;

    public GameObject SelectLv;
    public Image imgSlider;
    public Text TopScore;

    public Text CurLvTxt;
    public Text MaxLvTxt;
    /// <summary>
    /// Total rounds put into clips over the round, minus rounds taken back out unfired;
    /// GameOverGrade subtracts what is still in the clip to get rounds actually fired.
    /// </summary>
    public int bulletCount;
    public int hitCount;
    private float rate;  //命中率


    public Button BtnRestart;
    public Button BtnNext;
    public Button BtnLast;

    private float countDownTime;
    private int countDownTimeCache;

    private int clipsize;
    private bool unload;

    public HyperspaceGame.Font font;
    public AudioSource ShootingSound;
    public AudioSource gameSatrtSound;
    public AudioClip[] gameSatrtClips;
    public ShootingEvent shootingEvent;
    [HideInInspector]
    public UserGameAnalyse1 userGameAnalyse1;
    public int Index = 0;


    public Level LvCfg;
    public Order orderCfg;

    /// <summary>
    /// Starts at 0, so the first wave spawns on the first frame after GameStart; afterwards it is
    /// set to the finished wave's WaitTime.
    /// </summary>
    private float nextOrderWaitTime;

    private int curOrderIdx;

    public static int MaxLevel = 3;

    private bool isbegin;

    /// <summary>
    /// Stays false while a wave is alive and is set true again by OnTargetDestory when the last
    /// target of the wave is gone.
    /// </summary>
    private bool canEnterNextOrder = true;
    /// <summary>
    /// Number of targets in the current wave that have not yet called back.
    /// </summary>
    private int tragetLeftNum;

    public int CurOrder;

    public float TargetExistenceTimeMax { get => _targetExistenceTimeMax; set => _targetExistenceTimeMax = value; }
    public float TargetExistenceTimeMin { get => _targetExistenceTimeMin; set => _targetExistenceTimeMin = value; }
    public float ScaleMin { get => _scaleMin; set => _scaleMin = value; }
    public float ScaleMax { get => _scaleMax; set => _scaleMax = value; }

    private float _targetExistenceTimeMax = 5f; // 目标存在时间的最大值
    private float _targetExistenceTimeMin = 3f; // 目标存在时间的最小值
    private float _scaleMin = 1.3f; //缩放最小值
    private float _scaleMax = 1.8f; //缩放最大值
    /// <summary>
    /// Flag from the latest accepted Shooting call, exposed through getAddCountScore for readers
    /// elsewhere.
    /// </summary>
    private bool bAddCountScore = false;
    public List<Sprite> ScoreLevel, EnScoreLevel, JPScoreLevel;
    [SerializeField] private RectTransform _canvasRectTransform;

    private float reloadTime;

    float _lastShootTime;
    /// <summary>
    /// 每个移动的状态控制器
    /// </summary>
    private Dictionary<MoveType, Move> movesCtrl = new Dictionary<MoveType, Move>()
    {
        {MoveType.Stay,new Stay() },
        {MoveType.VET, new VET()},
        {MoveType.ROT,new ROT()},
        {MoveType.W,new W()},
            {MoveType.W2,new W2()},
            {MoveType.RelativeHor,new RelativeHor()},
            {MoveType.RelativeVet,new RelativeVet()},

            {MoveType.HOR,new HOR()},
            {MoveType.Diagonal,new Diagonal()},
            {MoveType.LeftToRight,new LeftToRight()},
        {MoveType.RightToLeft,new RightToLeft()},
   
    };

    [HideInInspector]
    public bool getAddCountScore
    {
        get
        {
            return bAddCountScore;
        }
    }


    private Move curMoveCtrl;
    void Awake()
    {
        gm = this;

        var scene = SceneManager.GetActiveScene();
        // Scene names map to level indices 0 to 2; any other name leaves Index at its current
        // value.
        if (scene.name == "Hyperspace01")
        {
            Index = 0;
        }
        else if (scene.name == "Hyperspace02")
        {
            Index = 1;
        }
        else if (scene.name == "Hyperspace03")
        {
            Index = 2;
        }

        LvCfg = Config.levels[Index];

        countDownTime = LvCfg.TotalTime;
        curOrderIdx = 0;

        UpdateCountDown(LvCfg.TotalTime);

        CurLvTxt.text = $"{Index + 1}";
        MaxLvTxt.text = $"/<color=#0F92D4>{MaxLevel}</color>";


        shootingEvent = FindObjectOfType<ShootingEvent>();

        scoreCom.gameObject.SetActive(false);
        scoreCom1.gameObject.SetActive(false);

        Miss.SetActive(false);

        stop = false;
        imgSlider.fillAmount = 1;
        ShowScore();

        bulletNull.SetActive(false);

        BtnRestart.onClick.AddListener(OnRestart);
        BtnNext.onClick.AddListener(OnBtnNext);
        // The Next button is only shown when a level after this one exists, e.g. Index 2 with
        // MaxLevel 3 hides it.
        BtnNext.gameObject.SetActive(Index + 1 < MaxLevel);

        BtnLast.onClick.AddListener(OnBtnLast);
        BtnLast.gameObject.SetActive(true);
        GameOver.SetActive(false);

        // 创建 UIManager
        CreateUIManager();
        // 创建 TargetObject2D
        CreateTargetObject2D();

        if (!UserSettings.ins.openBGM)
        {
            GetComponent<AudioSource>().Stop();
        }

        // isMainConnectToGunType is queried twice; both the connected flag and the device type
        // must match for the 30-round clip and the paired bullet icons.
        if (BluetoothAim.ins && BluetoothAim.ins.isMainConnectToGunType().Item1 && BluetoothAim.ins.isMainConnectToGunType().Item2 == AimDeviceType.RifleM416)
        {
            BulletCount = 30;
            isThirtyBulletMode = true;
        }
        else
        {
            BulletCount = 15;
            isThirtyBulletMode = false;
        }
    }

    public void OnRestart()
    {
        Restart(Index);
    }

    public void OnBtnNext()
    {
        Restart(Index + 1);
    }


    public void OnBtnLast()
    {
        // 上传本局积分
        onUploadScore();
        userGameAnalyse1.showResultView(() => {
            gm = null;
            SceneManager.LoadScene("Home", LoadSceneMode.Single);
        });
    }

    void Start()
    {
        // 判断是否蓝牙设备已连接
        if (ShootCheck.ins.bluetoothDeviceStatus == BelraLio.BluetoothDeviceStatus.Connected)
        {
            OnLoading();
        }
        else
        {
            OnSeparation();
        }

        // Start sounds play at 0, 1 and 2 seconds, and Update does nothing until GameStart sets
        // isbegin at 4 seconds.
        Invoke("GameStart",4);

        Game1();

        Invoke("Game2",1);

        Invoke("Game3",2);

        // The canvas named "Canvas" supplies the size that Move's edge checks and the score popups
        // rely on, so Move placement needs Start to have run.
        foreach (Canvas obj in FindObjectsByType<Canvas>(FindObjectsSortMode.InstanceID))
        {
            if (obj.name == "Canvas")
            {
                _canvasRectTransform = obj.GetComponent<RectTransform>();
                break;
            }
        }
        var state = UIManager._ins.GetArrowBtnState();
        var showed = shootingEvent.GetComponent<Image>();
        var color = showed.color;
        if (state)
        {
            color.a = 1;
        }
        else
        {
            color.a = 0;
        }
        showed.color = color;

        UIManager._ins.ShowQuit();
    }

    public void OpenSelectLevel()
    {
        SelectLv.SetActive(true);
    }

    public Vector2 GetCanvasSize()
    {
        return _canvasRectTransform.sizeDelta;
    }

    void Game1()
    {
        gameSatrtSound.clip = gameSatrtClips[0];

        if (UserSettings.ins.openEffect)
        {
            gameSatrtSound.Play();
        }
    }

    void Game2()
    {
        gameSatrtSound.clip = gameSatrtClips[1];
        if (UserSettings.ins.openEffect)
        {
            gameSatrtSound.Play();
        }
    }

    void Game3()
    {
        gameSatrtSound.clip = gameSatrtClips[2];
        if (UserSettings.ins.openEffect)
        {
            gameSatrtSound.Play();
        }
    }

    void GameStart()
    {
        isbegin = true;
    }

    void Reload(bool delay = false)
    {
        if (delay)
        {
            reloadTime = 3;
            return;
        }
        clipsize = BulletCount;
        // Rounds left in the old clip are removed before the full clip is added so they are not
        // counted twice, e.g. bulletCount 15 with 4 left gives 15 - 4 + 15 = 26.
        bulletCount -= font.Clip;//bulletCount - 之前弹夹中剩余的子弹数
        bulletCount += clipsize; //把剩余的子弹加进去
        font.Clip = clipsize;
        bulletNull.SetActive(false);
        UpdateBulletUI();
    }

    public bool Reloading()
    {
        return unload;
    }
    public void Shooting(bool bAddCount = false)
    {
        // The throttle uses real time, so pausing through timeScale does not reset it; a second
        // trigger within 0.2 s in gun mode (0.5 s otherwise) is dropped.
        float interval = (GlobalData.MyDeviceMode == DeviceMode.Gun) ? 0.2f : 0.5f;
        if (Time.realtimeSinceStartup - _lastShootTime < interval)
            return;
        _lastShootTime = Time.realtimeSinceStartup;
        bAddCountScore = bAddCount;
        DoShoot();
    }
    void DoShoot()
    {
        // 首先判断是否有UI警示
        if(shootingEvent.ShootUIBtn())
        {
            return;
        }
        //卸了弹夹 或者 没子弹了
        if (unload || clipsize <= 0)
        {
            Debug.Log("卸了弹夹 或者 没子弹了！");
            bulletImages[0].SetActive(false);
            bulletNull.SetActive(true);
            return;
        }
        if (UserSettings.ins.openEffect)
        {
            ShootingSound.Play();
        }
        // font.Clip is kept equal to clipsize because the reload and game-over arithmetic reads it
        // instead of clipsize.
        clipsize--;
        font.Clip = clipsize;
        UpdateBulletUI();
        shootingEvent.OnShooting();
    }

    private void UpdateBulletUI()
    {
        // In 30-round mode each icon stands for two rounds, e.g. clipsize 7 gives icons 0 to 2
        // full, icon 3 half and the rest hidden.
        if(isThirtyBulletMode)
        {
            int fullBulletPairs = clipsize / 2;
            bool isHalf = clipsize % 2 == 1;

            for (int i = 0; i < bulletImages.Length; i++)
            {
                Image bulletImage = bulletImages[i].GetComponent<Image>();

                if (i < fullBulletPairs)
                {
                    bulletImages[i].SetActive(true);
                    bulletImage.sprite = bulletFull; // 设置为完整的子弹
                }
                else if (i == fullBulletPairs && isHalf)
                {
                    bulletImages[i].SetActive(true);
                    bulletImage.sprite = bulletHalf; // 设置为一半的子弹
                }
                else
                {
                    bulletImages[i].SetActive(false); // 隐藏UI
                }
            }
        }
        else
        {
            for (int i = 0; i < bulletImages.Length; i++)
            {
                // In 15-round mode each icon is one round, so icon i shows while i < clipsize.
                bulletImages[i].SetActive(i < clipsize);
            }
        }
    }

    void Update()
    {
        if (isbegin)
        {
            if (canEnterNextOrder)
            {
                // Waves are only spawned between waves; the wait timer keeps decreasing below
                // zero, which is harmless because TriggerRandomEvent clears canEnterNextOrder.
                if (nextOrderWaitTime <= 0)
                {
                    TriggerRandomEvent();
                }

                nextOrderWaitTime -= Time.deltaTime;
            }

            if (countDownTime <= 0)
            {
                GameEnd();
            }
            else
            {
                countDownTime -= Time.deltaTime;
                // The label only changes when the rounded-up second changes, e.g. 9.3 s left shows
                // 10 until it drops to 9.0.
                int ceilCountDownTime = Mathf.CeilToInt(countDownTime);
                if (ceilCountDownTime != countDownTimeCache)
                {
                    countDownTimeCache = ceilCountDownTime;
                    UpdateCountDown(countDownTimeCache);
                }
                imgSlider.fillAmount = countDownTime / LvCfg.TotalTime;
            }

            if (curMoveCtrl != null && curMoveCtrl is IUpdate)
            {
                (curMoveCtrl as IUpdate).Update();
            }
        }
    }

    private void UpdateCountDown(int value)
    {
        countDownUI.text = $"{value}";
    }

    private void GameEnd()
    {
        stop = true;
        GameOver.SetActive(true);
        GameOverGrade(score);
        isbegin = false;
        // isbegin is cleared here, so Update stops calling GameEnd after the first time.
        countDownTimeCache = 0;
        onUploadScore();
    }

    private void TriggerRandomEvent()
    {
        // Cleared before spawning so Update cannot start another wave until the callbacks bring
        // the count to zero.
        canEnterNextOrder = false;
        Debug.Log($"新一轮创建   curOrderIdx={curOrderIdx}");

        if (LvCfg.orders.Length > curOrderIdx)
        {
            orderCfg = LvCfg.orders[curOrderIdx];
            CreateTargets();
            curOrderIdx++;
        }
        else
        {
            GameEnd();
        }
    }

    private void CreateTargets()
    {
        // Targets are made in order Big, then Middle, then Small, and each group gets its own
        // first argument to Init, smaller for each later group.
        int count = orderCfg.Big + orderCfg.Middle + orderCfg.Small;
        Debug.Log($"创建数量  Big={orderCfg.Big}  Middle={orderCfg.Middle}   Small={orderCfg.Small}");
        tragetLeftNum = count;

        List<SpineAnimationLoader> gos = new List<SpineAnimationLoader>();
        for (int i = 0; i < count; i++)
        {
            var go = Instantiate(target, tp);
            var script = go.GetComponent<SpineAnimationLoader>();
            if (i < orderCfg.Big)
            {
                script.Init(0.5856f, orderCfg, OnTargetDestory);
            }
            else if (i < orderCfg.Big + orderCfg.Middle)
            {
                script.Init(0.346f, orderCfg, OnTargetDestory);
            }
            else
            {
                script.Init(0.2199f, orderCfg, OnTargetDestory);
            }
            go.SetActive(true);
            gos.Add(script);
        }

        // A MoveType missing from movesCtrl falls back to Stay, so a controller is always set
        // before SetGo.
        movesCtrl.TryGetValue(orderCfg.MoveType, out curMoveCtrl);
        if (curMoveCtrl == null)
        {
            curMoveCtrl = movesCtrl[MoveType.Stay];
        }
        curMoveCtrl.SetGo(gos);
    }

    private void OnTargetDestory()
    {
        tragetLeftNum--;
        if (tragetLeftNum <= 0)
        {
            curMoveCtrl = null;
            Debug.Log("当前轮结束");
            canEnterNextOrder = true;
            // The next wave waits this finished wave's WaitTime, not the next wave's.
            nextOrderWaitTime = orderCfg.WaitTime;
        }
    }

    public void ShowScore()
    {
        // Pads to at least three digits, e.g. 7 shows as "007"; longer numbers are unchanged.
        TopScore.text = $"{score.ToString().PadLeft(3, '0')}";
    }

    public void ShowScoreCom(int score, Vector3 pos, Vector2 scorepos, Transform tf, int posIdx)
    {
        Debug.Log($"得分  score{score}");
        // Scores of 6 or more use scoreCom at the given position and scale 0.55; lower scores use
        // scoreCom1 placed next to the hit target.
        if (score >= 6)
        {
            var com = Instantiate(scoreCom, pos, Quaternion.identity, _canvasRectTransform);

            com.gameObject.SetActive(true);

            com.transform.localScale = Vector3.one * 0.55f;

            com.ShowScore(score, scorepos);
        }
        else
        {
            var com = Instantiate(scoreCom1, tf.position, Quaternion.identity, _canvasRectTransform);
            com.gameObject.SetActive(true);
            // The offset grows with the target's scale, e.g. scale 1 gives 273.5 + 80 = 353.5
            // units; posIdx 1 puts it up-right, 2 down-right, 4 up-left and any other value
            // down-left.
            var textSize = (tf.localScale.x * 273.5f) + 80;
            var offsetx = posIdx == 1 || posIdx == 2 ? textSize : -textSize;
            var offsety = posIdx == 1 || posIdx == 4 ? textSize : -textSize;
            com.ShowScore(score, new Vector3(offsetx, offsety, 0));
        }


    }

    public void ShowMiss(Vector3 position)
    {
        Debug.LogWarning("MISS");

        // Misses after the round has stopped are ignored.
        if (stop) return;
        var miss = Instantiate(Miss, position, Quaternion.identity, tp);
        miss.AddComponent<CountDown>().time = 5f;
        // Moving it to first sibling under tp draws the miss marker behind the targets that share
        // that parent.
        miss.transform.SetAsFirstSibling();
        miss.SetActive(true);
    }

    public void GameOverGrade(int score)
    {
        hitCountUI.text = hitCount.ToString();

        // Rounds fired, e.g. 26 rounds loaded with 10 still in the clip gives 16.
        int useBullet = bulletCount - font.Clip;
        clipsizeUI.text = useBullet.ToString();

        float rate = 0;
        if (hitCount != 0)
        {
            // Hit rate, e.g. 12 hits over 16 rounds is 0.75, shown as a percentage with no
            // decimals.
            rate = (float)hitCount / useBullet; //命中占使用弹夹的比率
        }
        if (rate == 0)
        {  //处理分数为0的情况
            rate = 0;
        }
        shootRate.text = string.Format("{0:P0}", rate);
        font.Text = score;

        int maxScore = 0;
        foreach (var item in LvCfg.orders)
        {
            // Every target is counted as worth 10 points toward the maximum.
            maxScore += item.Big + item.Middle + item.Small;
        }
        maxScore *= 10;
        float per = (float)score / (float)maxScore * 100;
        Debug.Log($"得分比例：{per}  score={score}  maxScore={maxScore}");
        // The grade index is the score percentage in tenths, rounded up and minus one, e.g. 130 of
        // 200 is 65 percent, so ceil(6.5) - 1 = 6; 0 percent gives -1, clamped to 0.
        int idx = Mathf.CeilToInt((per / 10)) - 1;
        if (idx < 0)
        {
            idx = 0;
        }
        RectTransform cachedRectTransform = grade.GetComponent<RectTransform>();
        LanguageEnum curLanguage = TextAutoLanguage2.GetLanguage();
        switch (curLanguage)
        {
            case LanguageEnum.Chinese:
                grade.sprite = ScoreLevel[idx];
                grade.SetNativeSize();
                break;
            case LanguageEnum.English:
                grade.sprite = EnScoreLevel[idx];
                grade.SetNativeSize();
                break;
            case LanguageEnum.Japan:
                grade.sprite = JPScoreLevel[idx];
                // Japanese grade images get a fixed 500 by 500 size; the other languages use the
                // sprite's native size.
                cachedRectTransform.sizeDelta = new Vector2(500, 500);
                break;
            default:
                grade.sprite = ScoreLevel[idx];
                grade.SetNativeSize();
                break;
        }
        // Chinese uses a larger scale and a slightly different anchor from the other languages.
        cachedRectTransform.anchoredPosition = TextAutoLanguage2.GetLanguage() == LanguageEnum.Chinese ? new Vector3(-152, 15, 1) : new Vector3(-144, 15, 1);
        cachedRectTransform.localScale = TextAutoLanguage2.GetLanguage() == LanguageEnum.Chinese ? new Vector3(0.55f, 0.55f, 1f) : new Vector3(0.25f, 0.25f, 1f);
    }



    public void Restart(int index)
    {
        // Index 0 to 2 picks the matching Hyperspace scene; OnBtnNext passes Index + 1, which the
        // Next button only allows while a next level exists.
        string stage = "";
        if (index == 0)
        {
            stage = "Hyperspace01";
        }
        else if (index == 1)
        {
            stage = "Hyperspace02";
        }
        else if (index == 2)
        {
            stage = "Hyperspace03";
        }
        SceneManager.LoadScene(stage);
    }

    public void OnSeparation()
    {
        // Rounds still in the removed clip are taken back out of bulletCount so they are not
        // counted as fired, e.g. 26 with 10 left becomes 16.
        unload = true;
        clipsize = 0;
        bulletCount -= font.Clip;
        font.Clip = clipsize;
    }

    public void OnLoading()
    {
        unload = false;
        // Reloading after unload refills to BulletCount and hides the empty-clip warning.
        Reload(false);
    }

    #region 新手引导关联gameobject
    private GameObject uiManagerInstance;
    private GameObject targetObject2D;

    // 创建UIManager
    public void CreateUIManager()
    {
        GameObject UIManagerPrefab = Resources.Load<GameObject>("UIManager");
        uiManagerInstance = Instantiate(UIManagerPrefab);
        // The analytics object made here is the one OnBtnLast and onShootCount use, so both need
        // Awake to have run.
        userGameAnalyse1 = UserGameAnalyse1.CreateWhenGameStartAndReturn(16);
    }

    // 创建TargetObject2D
    public void CreateTargetObject2D()
    {
        GameObject TargetObject2DPrefab = Resources.Load<GameObject>("TargetObject2D");
        targetObject2D = Instantiate(TargetObject2DPrefab, UI);
    }

    public void DestroyUIManager()
    {
        if (UIManager._ins != null)
        {
            // Destroys whatever UIManager._ins points to, which is expected to be the instance
            // made in CreateUIManager.
            Destroy(UIManager._ins.gameObject);
            uiManagerInstance = null;
        }
    }
    #endregion

    #region 数据统计

    public void onShootCount(int count)
    {
        userGameAnalyse1.changeShootingCount(count);
    }

    public void onUploadScore()
    {
        if (_score > 0)
        {
            Debug.Log("上传的积分为：" + _score.ToString());
            Singleton<RankComp>.Instance.uploadSinglePlayerGameRes(_score);
            // Writing the backing field bypasses the setter, so the displayed score is not
            // redrawn, but a second call, e.g. from GameEnd and then OnBtnLast, uploads nothing.
            _score = 0;
        }
    }
    #endregion
}
