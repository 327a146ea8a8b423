/*
 * Runs one round of a fruit-shooting game. A cannon fires fruit taken from a pending queue, and
 * the player shoots arrows or bullets at them: hits add score and combos, while fruit reaching its
 * target cost lives. Update drives each frame: it counts down the fire cooldown, handles touch
 * firing, paces cannon shots while fruit are pending, starts a new wave 3 s after the field
 * empties, places the crosshair from a rotation, and runs the freeze and combo effects that
 * OnFruitHit requests through flags. Shots arrive through ShootCheck events, touch or mouse, and
 * all pass through FireArrow. Fruit report back through the OnArrive and OnHitEvent handlers
 * attached in SpawnAFruit. EndGame runs directly on exit, or 2 s after the last life is lost or a
 * bomb arrives; it clears the field, restores time scale, uploads the score and raises OnGameEnd.
 */
using InfraredManager;
using VelnoVel;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Expects AudioManager, ValsaNiaManager, an AudioSource, OverallLogics and FruitTypeList on the
/// same GameObject, since each is fetched with GetComponent on it.
/// </summary>
public class GamingManager : MonoBehaviour
{
    /// <summary>
    /// Scales the crosshair's offset from screen centre in 9-axis aiming; with 1.5, a point
    /// projected 200 px right of centre lands 300 px right, then is clamped to the screen edge.
    /// </summary>
    [SerializeField]
    private float AimingCrossPosMultiplier = 1f;

    private ValsaNiaManager bowManager;
    private AudioManager audioManager;

    [SerializeField]
    AudioSource BowFireAudio;

    [SerializeField]
    AudioSource LooseLifeAudio;

    [SerializeField]
    GameObject FruitPrefab;

    [SerializeField]
    GameObject ArrowPrefab;

    [SerializeField]
    GameObject BulletPrefab;

    [SerializeField]
    GameObject ComboTextPrefab;

    [SerializeField]
    GameObject CriticalTextPrefab;

    [SerializeField]
    GameObject AddLifeTextPrefab;

    [SerializeField]
    GameObject GamingUIContainer;

    [SerializeField]
    Image AimingCross_img;

    [SerializeField]
    GameObject Resume_btn;

    [SerializeField]
    GameObject Pause_btn;

    [SerializeField]
    GameObject Exit_btn;

    [SerializeField]
    Image Life_0_img;

    [SerializeField]
    Image Life_1_img;

    [SerializeField]
    Image Life_2_img;

    [SerializeField]
    TMPro.TextMeshProUGUI ScoreText;

    [SerializeField]
    CannonController Cannon;

    [SerializeField]
    GameObject FullscreenClearBubble;

    /// <summary>
    /// Filled on the first hit of a combo pomegranate with one entry per fruit, in FruitsInField
    /// order, and cleared in Update when combo time runs out.
    /// </summary>
    List<Vector3> FruitVelocityCache_Linear = new List<Vector3>();
    List<Vector3> FruitVelocityCache_Angular = new List<Vector3>();

    //static values

    public const float ArrowSpeedMultiplier = 8f;
    /// <summary>
    /// Start sets the global gravity to 9.8 × 2.5 = 24.5 downward.
    /// </summary>
    public const float GravityMultiplier = 2.5f;

    /// <summary>
    /// Last rotation received from CameraToLook; Update turns it into a crosshair position in
    /// 9-axis mode.
    /// </summary>
    Quaternion CurrentRotation;

    //gameplay
    List<GameObject> FruitsInField = new List<GameObject>();
    /// <summary>
    /// Queue of fruit types: MakeFruitsWave appends, and SpawnAFruit takes index 0 on every cannon
    /// fire.
    /// </summary>
    List<FruitType> FruitsPendingSpawn = new List<FruitType>();
    [SerializeField]
    int StartScores;
    /// <summary>
    /// Points still to be uploaded: it starts at StartScores, grows with Scores, and returns to 0
    /// after an upload, so a second upload call sends nothing.
    /// </summary>
    int uploadScore;
    /// <summary>
    /// Combos counts hits since the last missed shot; MissShoot sets it back to 0.
    /// </summary>
    int Scores, Combos;
    int Life;
    /// <summary>
    /// Set while a delayed end is scheduled, so a second miss or bomb cannot start another one.
    /// </summary>
    bool bGameStarted, bGamePaused, bEndGamePending;
    /// <summary>
    /// bFreeze is a one-frame request set by a frozen banana hit; bFreezing marks the running 5 s
    /// slow-motion.
    /// </summary>
    bool bFreeze, bFreezing;
    /// <summary>
    /// Counted in real seconds, because Update divides the scaled delta by the time scale.
    /// </summary>
    float FreezeTimeEclipsed;
    /// <summary>
    /// bEnterComboTime is a one-frame request from the first pomegranate hit; bComboTime stays set
    /// while the 5 s combo runs.
    /// </summary>
    bool bEnterComboTime, bComboTime;
    float ComboTimeEclipsed;
    FruitBehavior ActiveComboPomegarante;
    /// <summary>
    /// Time left before the next wave; it only counts while no fruit are pending or on the field.
    /// </summary>
    float MakeNewWaveCountdown;
    /// <summary>
    /// Reset only when the last pending fruit of a wave is shot, so each wave's first fruit waits
    /// 1.5 s, while later fruit follow as soon as the cannon animation allows.
    /// </summary>
    float TimeSinceLastFruitSpawn;
    /// <summary>
    /// Waves made so far in this round; waves 0 to 4 are scripted and later ones depend on score.
    /// </summary>
    int FruitWaves;
    /// <summary>
    /// True when a Bluetooth gun is connected; only then does firing draw from the magazine.
    /// </summary>
    public bool isBulletStatus { get;set; }

    //events
    public delegate void GameEndDelegate(EndGameReason reason,int scores);
    /// <summary>
    /// Invoked directly at the end of EndGame, so a handler must be subscribed before any round
    /// ends.
    /// </summary>
    public event GameEndDelegate OnGameEnd;

    [SerializeField]
    Camera Cam;

    /// <summary>
    /// Taken once in Awake with integer division, so a 1921 px wide screen gives a midpoint x of
    /// 960.
    /// </summary>
    Vector2 ScreenMidPoint;
    [SerializeField]
    BulletManager bulletManager; // 弹夹类

    /// <summary>
    /// Counts down in Update and is clamped to reach exactly 0; FireArrow accepts a shot only at
    /// exactly 0.
    /// </summary>
    float FireCooldownTime_Current;
    /// <summary>
    /// Cooldown for non-gun modes; gun mode uses 0.2 s, written directly in Update and FireArrow.
    /// </summary>
    const float FireCooldownTime = 0.5f;
    private UserGameAnalyse1 userGameAnalyse1; // 游戏结束后分析记录页面分析对象

    /// <summary>
    /// Set by every FireArrow call, so a hit scores points only when the most recent shot came from
    /// ShootCheck; mouse and touch shots pass false.
    /// </summary>
    private bool bAddCountScore = false; // 火箭是否增加积分

    void Awake()
    {
        // Saved here because Start changes the global gravity; OnDestroy restores this value.
        _otherGamesGravity = Physics.gravity;
        audioManager = this.gameObject.GetComponent<AudioManager>();
        bowManager = this.gameObject.GetComponent<ValsaNiaManager>();
        ScreenMidPoint = new Vector2(Screen.width / 2, Screen.height / 2);
        // With no BluetoothAim instance, or no gun connection, bullet mode is off and the magazine
        // display is hidden.
        isBulletStatus = BluetoothAim.ins && BluetoothAim.ins.isMainConnectToGun();
        if (!isBulletStatus)
        {
            bulletManager.gameObject.SetActive(false);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // The three UI buttons are wired to pause, resume and exit once; the listeners are never
        // removed here.
        Resume_btn.GetComponentInChildren<Button>().onClick.AddListener(ResumeGame);
        Pause_btn.GetComponentInChildren<Button>().onClick.AddListener(PauseGame);
        Exit_btn.GetComponentInChildren<Button>().onClick.AddListener(ExitGame);


        if (ShootCheck.ins)
        {
            // The shoot and magazine handlers added here are removed in OnDestroy.
            ShootCheck.ins.OnGameShoot += ValsaNiaFireArrow;
            ShootCheck.ins.OnGameUpdateTheMagazine += UpdateTheMagazine;
        }
        AimingCross_img.gameObject.SetActive(false);
        Resume_btn.gameObject.SetActive(false);
        ShowGamingUI(false);

        // Sets the global gravity for every rigidbody in the scene, not only the fruit; the other games' gravity comes
        // back in OnDestroy.
        Physics.gravity = new Vector3(0, -9.8f * GravityMultiplier, 0);
        BowFireAudio.timeSamples = 3000;

        // Requires an AudioSource on this GameObject to carry the background music.
        AudioSource bgmsrc = this.gameObject.GetComponent<AudioSource>();
        bgmsrc.clip = audioManager.GetBackgroundMusic();

        //---switch:
        if (UserSettings.ins.openBGM)//switch on:
        {
            bgmsrc.Play();
        }
        else
        {
            bgmsrc.Stop();
        }
        // 游戏结束后分析记录页面分析对象
        userGameAnalyse1 = UserGameAnalyse1.CreateWhenGameStartAndReturn(15);
    }

    Vector3 _otherGamesGravity;

    /// <summary>
    /// Picks which aim event to leave using the current AimHandler mode, the same test StartGame
    /// used when it subscribed.
    /// </summary>
    void OnDestroy()
    {
        Physics.gravity = _otherGamesGravity;
        if (ShootCheck.ins)
        {
            ShootCheck.ins.OnGameShoot -= ValsaNiaFireArrow;
            ShootCheck.ins.OnGameUpdateTheMagazine -= UpdateTheMagazine;
        }
        if (AimHandler.ins)
        {
            if (AimHandler.ins.bRuning9Axis())
            {
                if (CameraToLook.ins)
                {
                    CameraToLook.ins.onParseRotation -= UpdateRotation;
                }
            }
            else
            {
                InfraredDemo.infraredCameraHelper.OnPositionUpdate -= UpdateCrossHairPosition;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Counts down each frame and stops at 0; for example 0.5 s in non-gun mode reaches exactly
        // 0 after about 30 frames at 60 fps.
        if (FireCooldownTime_Current > 0)
        {
            float fireCooldownTime = (GlobalData.MyDeviceMode == DeviceMode.Gun) ? 0.2f : 0.5f;
            FireCooldownTime_Current = Mathf.Clamp(FireCooldownTime_Current - Time.deltaTime, 0, fireCooldownTime);
        }

        // All gameplay below stops while paused; pausing also sets timeScale to 0, which stalls
        // every deltaTime-based timer.
        if (bGameStarted && !bGamePaused)
        {
            
            // In touch mode a tap moves the crosshair to the tap point and fires at it, with no
            // score credit.
            if (Input.GetMouseButtonDown(0) && BowCamera.isTouchMode)
            {
                AimingCross_img.gameObject.GetComponent<RectTransform>().position = Input.mousePosition;
                MouseFireArrow(Input.mousePosition);
            }

            if (FruitsPendingSpawn.Count > 0)//fruit not empty:
            {
                // The cannon is triggered each frame it is idle once 1.5 s have passed. A shot
                // triggered with exactly one fruit pending restarts the timer, so the next wave's
                // first shot waits again.
                if (TimeSinceLastFruitSpawn > 1.5f)
                {
    
                    if (!Cannon.IsFireAnimating())
                    {
                        Cannon.TriggerShot();
                        if (FruitsPendingSpawn.Count == 1)
                        {
                            TimeSinceLastFruitSpawn = 0;
                        }
                    }
                }
                else
                {
                    TimeSinceLastFruitSpawn += Time.deltaTime;
                }

            }
            else//fruit is empty:
            {
                // A new wave is made only when nothing is pending and nothing is left on the
                // field, after a 3 s countdown; StartGame also sets this countdown to 3 s.
                if (FruitsInField.Count == 0)//nothing left on screen:
                {
                    if (MakeNewWaveCountdown > 0)
                    {
                        MakeNewWaveCountdown -= Time.deltaTime;
                    }
                    else
                    {
                        MakeFruitsWave();
                        MakeNewWaveCountdown = 3f;
                    }
                }
            }



            // Projects a point one unit ahead along CurrentRotation onto the screen, scales its
            // offset from the centre and clamps it. For example, on a 1920×1080 screen with
            // multiplier 1, a projection at x = 2100 is clamped to 1920.
            if (!BowCamera.isTouchMode && AimHandler.ins.bRuning9Axis())
            {
                Vector3 ForwardWithOffset = Cam.WorldToScreenPoint(Cam.transform.position + CurrentRotation * Vector3.forward);
                float posx = (ForwardWithOffset.x - ScreenMidPoint.x) * AimingCrossPosMultiplier;
                float posy = (ForwardWithOffset.y - ScreenMidPoint.y) * AimingCrossPosMultiplier;
                Vector3 CrosshairPosition = new Vector3(Mathf.Clamp(posx + ScreenMidPoint.x, 0, 2 * ScreenMidPoint.x),
                    Mathf.Clamp(posy + ScreenMidPoint.y, 0, 2 * ScreenMidPoint.y), 1);
                AimingCross_img.gameObject.GetComponent<RectTransform>().position = CrosshairPosition;
            }


            //check freeze effects:
            if (bFreeze)
            {
                // Halves game speed and frosts only the fruit already on the field; clearing the
                // flag makes this block run once per request.
                Time.timeScale = 0.5f;
                bFreezing = true;
                bFreeze = false;
                //---fruits:
                foreach (GameObject f in FruitsInField)
                {
                    f.GetComponent<FruitBehavior>().Frost();
                }
            }
            if (bFreezing)
            {
                float FrostAmount;
                // The frost amount rises from 0 to 0.5 over the first 0.1 s, then falls back to 0
                // over 4.9 s; at 2.55 s it is Lerp(0.5, 0, 0.5) = 0.25.
                if (FreezeTimeEclipsed < 0.1f)//fade in
                {
                    FrostAmount = Mathf.Lerp(0f, 0.5f, FreezeTimeEclipsed / 0.1f);
                }
                else//fade out
                {
                    FrostAmount = Mathf.Lerp(0.5f, 0f, (FreezeTimeEclipsed - 0.1f) / 4.9f);
                }
                Cam.GetComponent<FrostEffect>().FrostAmount = FrostAmount;
                // Time.deltaTime is already scaled, so dividing by 0.5 gives real time; a 0.01 s
                // scaled step adds 0.02 s, and the freeze lasts 5 real seconds.
                FreezeTimeEclipsed += Time.deltaTime / Time.timeScale;
                if (FreezeTimeEclipsed >= 5.0f)
                {
                    // When the freeze ends, normal speed returns and every fruit still on the
                    // field is unfrosted.
                    Time.timeScale = 1.0f;
                    FreezeTimeEclipsed = 0f;
                    bFreezing = false;
                    foreach (GameObject f in FruitsInField)
                    {
                        f.GetComponent<FruitBehavior>().UnFrost();
                    }
                }
            }

            //check combo time events:
            if (bEnterComboTime)
            {
                bComboTime = true;
                bEnterComboTime = false;
                ComboTimeEclipsed = 0;
            }
            // Combo time runs on scaled time, so during a freeze it lasts longer in real seconds.
            // While it runs, every fruit, including newly spawned ones, is held off its trajectory
            // each frame.
            if (bComboTime)
            {
                ComboTimeEclipsed += Time.deltaTime;
                if (ComboTimeEclipsed > 5f)
                {
                    bComboTime = false;
                    ComboTimeEclipsed = 0f;
                    foreach (GameObject f in FruitsInField)
                    {
                        f.GetComponent<FruitBehavior>().bMoveAlongTrajectory = true;

                    }
                    FruitVelocityCache_Linear.Clear();
                    FruitVelocityCache_Angular.Clear();
                    // ActiveComboPomegarante is set before a combo can start. If the pomegranate
                    // took 5 hits first, bComboTime was already cleared, so this timeout does not
                    // run for it.
                    DestroyFruit(ActiveComboPomegarante);
                    ActiveComboPomegarante = null;
                }
                else
                {
                    foreach (GameObject f in FruitsInField)
                    {
                        f.GetComponent<FruitBehavior>().bMoveAlongTrajectory = false;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Must be paired with EndGame, because each call adds one more handler for the aim event and
    /// for Cannon.OnCannonFire.
    /// </summary>
    public void StartGame()
    {
        
        if (AimHandler.ins)
        {
            if (AimHandler.ins.bRuning9Axis())
            {
                CameraToLook.ins.onParseRotation += UpdateRotation;
            }
            else
            {
                InfraredDemo.infraredCameraHelper.OnPositionUpdate += UpdateCrossHairPosition;
            }
            
        }
        Scores = StartScores;
        uploadScore = Scores;
        ScoreText.text = "Scores : " + Scores.ToString();
        Combos = 0;
        
        MakeNewWaveCountdown = 3f;
        // With Life at 3, UpdateLife(false) adds no life, since that needs Life < 3; it only
        // refreshes the life icons.
        Life = 3;
        
        UpdateLife(false);
        bGameStarted = true;
        AimingCross_img.gameObject.SetActive(true);
        gameObject.GetComponent<OverallLogics>().SetCrosshairOutLight();
        ShowGamingUI(true);
        GamingValues.ResetPomegranateSpawnedCount();

        // SpawnAFruit runs on each cannon fire; EndGame removes this handler.
        Cannon.OnCannonFire += SpawnAFruit;
       

        // Resetting the wave count makes the scripted opening waves play again on each new round.
        FruitWaves = 0;
        // Refills the magazine for the new round.
        UpdateTheMagazine();
    }
    //---
    public void PauseGame()
    {
        bGamePaused = true;
        AimingCross_img.gameObject.SetActive(false);
        Pause_btn.gameObject.SetActive(false);
        Resume_btn.gameObject.SetActive(true);
        // A time scale of 0 also holds WaitForSeconds coroutines, such as a scheduled end or a
        // delayed bullet hole, until the game resumes.
        Time.timeScale = 0;
    }
    //---
    public void ResumeGame()
    {
        bGamePaused = false;
        AimingCross_img.gameObject.SetActive(true);
        Pause_btn.gameObject.SetActive(true);
        Resume_btn.gameObject.SetActive(false);
        Time.timeScale = 1;
    }
    //---
    public bool IsGameStarted()
    {
        return bGameStarted;
    }
    //---
    public bool IsGamePaused()
    {
        return bGamePaused;
    }
    //spawn new wave of fruits:
    //---
    void MakeFruitsWave()
    {
        // Resets the FruitTypeList index at the start of every wave.
        GetComponent<FruitTypeList>().ResetUniqueNormalIndex();
        // The scripted waves hold 1, 2, 2, 4 and 5 fruit; the bomb is introduced in wave 1, the
        // frozen banana in wave 3 and the rainbow apple in wave 4.
        if (FruitWaves < 5)
        {
            switch (FruitWaves)
            {
                case 0:
                    FruitsPendingSpawn.Add(FruitType.Normal);
                    break;
                case 1:
                    FruitsPendingSpawn.Add(FruitType.Normal);
                    FruitsPendingSpawn.Add(FruitType.Bomb);
                    break;
                case 2:
                    FruitsPendingSpawn.Add(FruitType.Normal);
                    FruitsPendingSpawn.Add(FruitType.Normal);
                    break;
                case 3:
                    FruitsPendingSpawn.Add(FruitType.Normal);
                    FruitsPendingSpawn.Add(FruitType.Normal);
                    FruitsPendingSpawn.Add(FruitType.Normal);
                    FruitsPendingSpawn.Add(FruitType.FrozenBanana);//20
                    break;
                case 4:
                    FruitsPendingSpawn.Add(FruitType.Normal);
                    FruitsPendingSpawn.Add(FruitType.Normal);
                    FruitsPendingSpawn.Add(FruitType.Normal);
                    FruitsPendingSpawn.Add(FruitType.Normal);
                    FruitsPendingSpawn.Add(FruitType.RainbowApple);//20
                    break;
                default:
                    break;
            }

        }
        else//template made small lists:
        {


            // Later waves: slot 0 is a bomb or a normal fruit, slot 1 may be a pomegranate, and
            // slot 2 may hold a banana (num 3) or an apple (num ≥ 4). For example, num 4 with a
            // bomb and a pomegranate gives Bomb, ComboPomegranate, RainbowApple, Normal, Normal,
            // Normal.
            int num = GamingValues.GetSpawnNum(Scores);
            bool bSpawnBomb = GamingValues.DoesSpawnBomb(Scores);
            bool bSpawnPomegranate = GamingValues.DoesSpawnComboPomegranate(Scores);
            int NumExtra = 0;
            int NumFruitToAdd = 0;
            if (num == 3)
            {
                NumFruitToAdd++;
                NumExtra = 1;
            }
            else if (num >= 4)//4
            {
                NumFruitToAdd++;
                NumExtra = 2;
            }
            else
            {
                NumExtra = 0;
            }
            if (bSpawnPomegranate)
            {
                NumFruitToAdd++;
            }
            // Each special slot is one of the extra fruit counted in NumFruitToAdd. With num 3 and
            // no pomegranate, slot 1 becomes Normal, so the wave is first, Normal, FrozenBanana,
            // Normal.
            for (int i = 0; i < num + NumFruitToAdd; i++)
            {
                if (i == 0)
                {
                    FruitsPendingSpawn.Add(bSpawnBomb ? FruitType.Bomb : FruitType.Normal);
                    continue;
                }
                if (i == 1 && bSpawnPomegranate)
                {
                    FruitsPendingSpawn.Add(FruitType.ComboPomegranate);
                    continue;
                }
                if (i == 2 && NumExtra > 0)
                {
                    FruitsPendingSpawn.Add(NumExtra == 1 ? FruitType.FrozenBanana : FruitType.RainbowApple);
                    continue;
                }
                FruitsPendingSpawn.Add(FruitType.Normal);
            }
        }
        // Incremented after each wave, so the sixth wave is the first one based on score.
        FruitWaves++;

    }

    //spawn single fruit:
    //---
    void SpawnAFruit()
    {
        // Reached only through the cannon fire event, which Update triggers only while fruit are
        // pending, so index 0 exists.
        GameObject f = Instantiate(FruitPrefab, Cannon.GetFiringPoint(), Quaternion.identity);
        FruitBehavior fb = f.GetComponent<FruitBehavior>();

        float xoffset = Random.Range(-7f, 7f);
        // The target is up to 7 units left or right of the camera and 2 to 10 units below it, at
        // the camera's depth.
        Vector3 TargetCoord = Cam.transform.position + new Vector3(xoffset, Random.Range(-10f, -2f), 0f);
        float Lifetime = GamingValues.GetFruitLifetime(FruitWaves, Scores);
        fb.Init(FruitsPendingSpawn[0], this, Cannon.GetFiringPoint(), TargetCoord, Lifetime);
        FruitsPendingSpawn.RemoveAt(0);
        fb.OnArrive += AFruitArrived;
        fb.OnHitEvent += OnFruitHit;
        FruitsInField.Add(f);

    }
    //---
    void AFruitArrived(FruitBehavior fb)
    {
        // A normal fruit reaching its target costs a life and leaves a juice stain. A bomb
        // reaching its target ends the round, whatever the remaining lives.
        if (fb.GetFruitType() != FruitType.Bomb)
        {
            // Losing the last life schedules the end after 2 s; further misses in that window
            // schedule no second end.
            if (UpdateLife(true))
            {
                DelayEndGame(EndGameReason.GameOver, 2f);
            }
            FruitsInField.Remove(fb.gameObject);
            DestroyFruit(fb);
            SpawnStain(fb.JuiceStain, fb.gameObject.transform.position);
        }
        else//bomb case:
        {
            fb.gameObject.transform.position = new Vector3(0f, 0f, 10f);
            DestroyFruit(fb);
            DelayEndGame(EndGameReason.GameOver, 2f);
        }
    }

    //end game for any reason:
    //---
    void EndGame(EndGameReason reason)
    {
        // Detaches from the cannon and aim events first, so no more fruit spawn and the crosshair
        // stops moving during teardown.
        Cannon.ResetPos();
        Cannon.OnCannonFire -= SpawnAFruit;
        if (AimHandler.ins)
        {
            if (AimHandler.ins.bRuning9Axis())
            {
                CameraToLook.ins.onParseRotation -= UpdateRotation;
            }
            else
            {
                InfraredDemo.infraredCameraHelper.OnPositionUpdate -= UpdateCrossHairPosition;
            }
        }

        // Destroys every fruit still on the field directly, without the smash effect used by
        // DestroyFruit.
        for (int i = FruitsInField.Count - 1; i >= 0; i--) 
        {
            GameObject item = FruitsInField[i];
            Destroy(item);
        }

        FruitsInField.Clear();
        // Resuming and clearing the freeze restore timeScale to 1, so a game ended while paused or
        // frozen does not leave time stopped or slowed.
        if (IsGamePaused())
        {
            ResumeGame();
        }
        Time.timeScale = 1.0f;
        bFreeze = false;
        bFreezing = false;
        FreezeTimeEclipsed = 0f;
        Cam.GetComponent<FrostEffect>().FrostAmount = 0f;
        bGameStarted = false;
        ShowGamingUI(false);
        // Uploads the score before OnGameEnd reports it, so a later onShowResultView finds
        // uploadScore at 0 and does not upload again.
        onUploadScore();
        OnGameEnd(reason, Scores);
    }

    // 游戏结束提交积分排行榜
    private void onUploadScore()
    {
        // Only positive totals are sent; with StartScores 0 and three hits of 5, 15 is uploaded
        // once.
        if (uploadScore > 0)
        {
            Debug.Log("水果游戏上传的积分为：" + uploadScore);
            Singleton<RankComp>.Instance.uploadSinglePlayerGameRes(uploadScore);
            uploadScore = 0; // 上传结束归零
        }
    }

    // 提取游戏游戏分析结果，点击“知道了“执行回调
    public void onShowResultView()
    {
        onUploadScore(); // 游戏结束提交积分排行榜
        // Uploads any score not yet sent, then shows the analysis created in Start; closing it
        // loads the Home scene.
        userGameAnalyse1.showResultView(() =>
        {
            // 回到主页
           SceneManager.LoadScene("Home");
        });
    }

    void DelayEndGame(EndGameReason reason, float wait_secs)
    {
        // Only the first end scheduled counts; a later miss or bomb within the wait adds none.
        if (bEndGamePending)
        {
            return;
        }
        bEndGamePending = true;
        // WaitForSeconds uses scaled time: during a freeze at 0.5, a 2 s wait takes 4 real
        // seconds, and while paused it does not advance.
        StartCoroutine(DelayEndGame_CR(reason, wait_secs));
    }

    IEnumerator DelayEndGame_CR(EndGameReason reason, float wait_secs)
    {
        yield return new WaitForSeconds(wait_secs);
        bEndGamePending = false;
        // The game may already have been left by the exit button.
        if (bGameStarted)
        {
            EndGame(reason);
        }
    }
    
    /// <summary>
    /// The coroutine runs on the given behaviour, so it stops if that behaviour is disabled or
    /// destroyed before the wait ends.
    /// </summary>
    public static void DelayDestroy(MonoBehaviour excutor, GameObject to_destroy, float wait_secs)
    {
        excutor.StartCoroutine(DelayDestroy_CR(to_destroy, wait_secs));
    }

    static IEnumerator DelayDestroy_CR(GameObject to_destroy, float wait_secs)
    {
        yield return new WaitForSeconds(wait_secs);
        // Unity's null test skips objects that were already destroyed during the wait.
        if (to_destroy)
        {
            Destroy(to_destroy);
        }
    }
    //exit through the button:
    //---
    public void ExitGame()
    {
        EndGame(EndGameReason.UserExit);
    }

    float maxDistance = 200f;
    [SerializeField]
    LayerMask hitLayers;
    /// <summary>
    /// Bullets hit instantly: every collider along 200 units is processed, so a fruit behind
    /// another fruit is hit too. Scene surfaces get a bullet hole after the flight time; for
    /// example, 40 units at speed 800 gives 0.05 s.
    /// </summary>
    void CheckCollision(ArrowBehavior arrowBehavior, Vector3 spawnPos, Vector3 _direction, int _bulletSpeed)
    {
       
        Debug.DrawRay(spawnPos, _direction * maxDistance, Color.red, 2f);
        RaycastHit[] hits = Physics.RaycastAll(spawnPos, _direction, maxDistance, hitLayers);
        foreach (RaycastHit hit in hits)
        {
            if (hit.collider.CompareTag("StaticCollisionScene"))
            {
                float hitTime = hit.distance / _bulletSpeed;
                StartCoroutine(CreateBulletHole(arrowBehavior, hit, hitTime));
            }
            if (hit.collider.CompareTag("Fruit"))
            {
                hit.transform.gameObject.GetComponent<FruitBehavior>().OnHitCollision(hit.collider, arrowBehavior);
            }
        }
    }

    IEnumerator CreateBulletHole(ArrowBehavior arrowBehavior, RaycastHit hit, float delay)
    {
        yield return new WaitForSeconds(delay); // 等待子弹飞行时间
        arrowBehavior.CreateBulletHole(hit.point, hit.normal, hit.transform); // hit.normal是碰撞点法线方向（垂直于表面）现在可以使用
    }
    /// <summary>
    /// bAddCount is stored before any check, so it reflects this call even when the shot is
    /// rejected; GainScore reads it when a later hit is scored.
    /// </summary>
    void FireArrow(float speed, Vector3 dir ,bool bAddCount = false)
    {
        bAddCountScore = bAddCount;
        if (bGameStarted && !bGamePaused)
        {
            // The cooldown is set before the magazine check, so a shot refused for lack of bullets
            // still starts the cooldown.
            if (FireCooldownTime_Current == 0)
            {
                

                if (GlobalData.MyDeviceMode == DeviceMode.Gun)
                {
                    FireCooldownTime_Current = 0.2f;
                }
                else
                {
                    FireCooldownTime_Current = FireCooldownTime;
                }
                if (isBulletStatus)
                {
                    if (bulletManager.bulletZeroNotDelete())
                    {
                        return;
                    }
                    bulletManager.FireBullet();
                }

                // Spawns the projectile one direction-length in front of the camera; the
                // direction's length comes from the caller's screen-to-world point.
                Vector3 spawnPos = Cam.transform.position + dir;

                // The rotation points the prefab's local -X axis along the shot direction.
                GameObject a = Instantiate((GlobalData.MyDeviceMode == DeviceMode.Archery) ? ArrowPrefab : BulletPrefab, spawnPos, Quaternion.FromToRotation(-Vector3.right, dir));
                if (GlobalData.MyDeviceMode == DeviceMode.Archery)
                {

                    // In archery mode the arrow flies with the given speed. Other modes use a
                    // fixed speed of 800 and the raycast check, so the speed argument does not
                    // affect them.
                    a.GetComponent<ArrowBehavior>().Init(speed, dir, true, true);
                    BowFireAudio.clip = audioManager.GetRandomSound(SoundCategory.ArrowFire);
                    if (UserSettings.ins.openEffect)
                    {
                        BowFireAudio.Play();
                    }
                }
                else
                {
                    ArrowBehavior behavior = a.GetComponent<ArrowBehavior>();
                    int bulletSpeed = 800;
                    behavior.Init(bulletSpeed, dir.normalized, true, false);
                    BowFireAudio.clip = audioManager.GetRandomSound(SoundCategory.GunFire);
                    if (UserSettings.ins.openEffect)
                    {
                        BowFireAudio.Play();
                    }
                    CheckCollision(behavior, spawnPos, dir.normalized, bulletSpeed);

                }
                
                // A projectile reporting a miss resets the combo.
                a.GetComponent<ArrowBehavior>().OnMissShoot += MissShoot;

                // Only ShootCheck shots count toward the shot-accuracy analysis.
                if (bAddCount)
                {
                    userGameAnalyse1.changeShootingCount(1); // 添加射击精度统计 发射一枚火箭
                }
            }
        }
    }

    // 弹夹更新
    void UpdateTheMagazine()
    {
        BulletManager.RemoveBulletExternally();
        bulletManager.ResetBullets();
    }
    void ValsaNiaFireArrow(float speed)
    {
        // Ignores shots that arrive while Time.time is still exactly 0.
        if (Time.time == 0)
        {
            return;
        }

        // The same trigger does three things: it starts the game when none is running, resumes
        // when paused, and fires otherwise.
        if (IsGameStarted())
        {
            if (IsGamePaused())//resume:
            {
                ResumeGame();
            }
            else
            {
                // Turns the crosshair's screen position at depth 1 into a world point; the vector
                // from the camera to that point is passed as the direction.
                Vector3 ArrowDir = AimingCross_img.GetComponent<RectTransform>().position;
                ArrowDir.z = 1;
                Vector3 WorldArrowDir = Cam.ScreenToWorldPoint(ArrowDir);
                // The device speed is multiplied by 8, and the shot scores points and counts for
                // the analysis.
                FireArrow(speed * ArrowSpeedMultiplier, WorldArrowDir - Cam.transform.position, true);
            }
        }
        else//start the game:
        {
            gameObject.GetComponent<OverallLogics>().StartGame();
        }
    }

    void UpdateRotation(Quaternion q)
    {
        // Only stored here; Update applies it to the crosshair on the next frame.
        CurrentRotation = q;
    }

    void UpdateCrossHairPosition(Vector2 position, Vector2 cameraLocation)
    {

        if (AimingCross_img)
        {
            // The infrared position is used directly as the crosshair's screen position.
            AimingCross_img.transform.position = position;
        }
    }

    void MouseFireArrow(Vector3 screenPos)
    {
        // Aims at a point 10 units deep under the cursor; speed 20 applies only in archery mode,
        // and the shot scores nothing.
        Vector3 destination = Cam.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 10f));
        this.FireArrow(20, destination - Cam.transform.position,false);

    }

    void OnFruitHit(FruitBehavior fb, Vector3 hitPoint, bool bCritical)
    {

        //++combo
        Combos++;

        //pomegranate hit:
        if (fb.GetFruitType() == FruitType.ComboPomegranate)
        {
            // A pomegranate hit gives 1 point; crossing a hundred, as GainScore reports, restores
            // a life.
            if (GainScore(1))
            {
                //got a combo life reward:
                UpdateLife(false);
            }
        }
        else//normal hit:
        {
            // A critical hit gives 10 points and shows text at the hit's screen position. Other
            // hits give 5 points, whether part of a combo or not.
            if (bCritical)
            {


                if (GainScore(10))
                {
                    //got a combo life reward:
                    UpdateLife(false);
                }
                GameObject a = Instantiate(CriticalTextPrefab, GamingUIContainer.transform);
                a.transform.position = Cam.WorldToScreenPoint(hitPoint);

            }
            else if (Combos > 1)
            {
                if (GainScore(5))
                {
                    //got a combo life reward:
                    UpdateLife(false);
                }
            }
            else
            {
                if (GainScore(5))
                {
                    //got a combo life reward:
                    UpdateLife(false);
                }
            }
        }




        if (Combos > 1)
        {
            GameObject a = Instantiate(ComboTextPrefab, GamingUIContainer.transform);
            a.GetComponent<ComboTextBehavior>().SetComboNumber(Combos);
        }


        //check bonus effects:
        if (fb.GetFruitType() == FruitType.FrozenBanana)
        {
            // Restarting the timer means a banana hit during a running freeze starts a fresh 5 s,
            // with the fade-in, on the next frame.
            bFreeze = true;
            FreezeTimeEclipsed = 0;
            DestroyFruit(fb);
        }
        else if (fb.GetFruitType() == FruitType.ComboPomegranate)
        {
            ComboPomegaranteBehavior pomebehavior = fb.gameObject.GetComponent<ComboPomegaranteBehavior>();
            // The first hit starts combo time on the next Update and stores every field fruit's
            // current velocities.
            if (pomebehavior.GetHitCount() == 0)
            {
                //cache velocities:
                bEnterComboTime = true;
                ActiveComboPomegarante = fb;
                foreach (GameObject f in FruitsInField)
                {
                    FruitVelocityCache_Linear.Add(f.gameObject.GetComponent<Rigidbody>().velocity);
                    FruitVelocityCache_Angular.Add(f.gameObject.GetComponent<Rigidbody>().angularVelocity);

                }

            }

            pomebehavior.Hit();


            // Five hits destroy the pomegranate and end combo time early, setting every fruit back
            // on its trajectory.
            if (pomebehavior.GetHitCount() >= 5)
            {
                bComboTime = false;
                DestroyFruit(fb);
                ActiveComboPomegarante = null;
                ComboTimeEclipsed = 0;
                foreach (GameObject f in FruitsInField)
                {
                    f.GetComponent<FruitBehavior>().bMoveAlongTrajectory = true;

                }
            }
        }
        else if (fb.GetFruitType() == FruitType.RainbowApple)//clear screen
        {
            // Spawns the FullscreenClearBubble prefab at the apple's position, then smashes the
            // apple.
            _ = Instantiate(FullscreenClearBubble, fb.gameObject.transform.position, Quaternion.identity);
            DestroyFruit(fb);

        }
        else//normal fruit
        {
            DestroyFruit(fb);
        }
    }

    /// <summary>
    /// Returns true when the score crosses into the next hundred: 95 + 10 = 105 gives 1 == 0 + 1,
    /// so true, while 100 + 5 gives 1 against 2, so false. With bAddCountScore false the score is
    /// unchanged, so the result is false.
    /// </summary>
    bool GainScore(int score)
    {
        int c = Scores;
        if (bAddCountScore)
        {
            Scores += score;
            uploadScore += score;
        }
        ScoreText.text = "Scores : " + Scores.ToString();

        return Scores / 100 == c / 100 + 1;
    }

    //return value: died or not
    bool UpdateLife(bool bDecrease)
    {
        // Life is clamped at 0, so each further decrease at 0 returns true again; DelayEndGame's
        // pending flag keeps this from ending the round twice.
        if (bDecrease)//down:
        {
            Life--;
            if (Life < 0)
            {
                Life = 0;
            }
            //play SFX;
            if (UserSettings.ins.openEffect)
            {
                LooseLifeAudio.Play();
            }
            
        }
        else//up:
        {
            // Life is capped at 3, and the +1 text appears only when a life is actually added.
            if (Life < 3)
            {
                Life++;
                GameObject HPUpText = Instantiate(AddLifeTextPrefab, GamingUIContainer.transform);
            }
        }

        // The images mark lost lives: 3 lives hide all three, 0 lives show all three and return
        // true.
        switch (Life)
        {
            case 0:
                Life_0_img.gameObject.SetActive(true);
                Life_1_img.gameObject.SetActive(true);
                Life_2_img.gameObject.SetActive(true);
                return true;
            case 1:
                Life_0_img.gameObject.SetActive(true);
                Life_1_img.gameObject.SetActive(true);
                Life_2_img.gameObject.SetActive(false);
                break;
            case 2:
                Life_0_img.gameObject.SetActive(true);
                Life_1_img.gameObject.SetActive(false);
                Life_2_img.gameObject.SetActive(false);
                break;
            case 3:
                Life_0_img.gameObject.SetActive(false);
                Life_1_img.gameObject.SetActive(false);
                Life_2_img.gameObject.SetActive(false);
                break;
            default:
                break;
        }
        return false;
    }
    //---
    void MissShoot()
    {
        Combos = 0;
    }
    //---
    void ShowGamingUI(bool b)
    {
        GamingUIContainer.SetActive(b);
    }
    //destroy fruit:
    //---
    public void DestroyFruit(FruitBehavior fb)
    {
        // List.Remove leaves the list unchanged if the fruit was already removed, so calling this
        // after an explicit Remove changes nothing there.
        FruitsInField.Remove(fb.gameObject);
        fb.SmashEffect();
    }
    //---
    public AudioManager GetAudioManager()
    {
        return audioManager;
    }
    public void SpawnStain(Sprite stain, Vector3 position3d_ws)
    {
        // Builds the stain as a UI Image under the gaming container, placed at the world point's
        // screen projection and scaled 8 times.
        GameObject spawnedstain = Instantiate(new GameObject(), GamingUIContainer.transform);
        Image img = spawnedstain.AddComponent<Image>();
        img.sprite = stain;
        spawnedstain.transform.position = Cam.WorldToScreenPoint(position3d_ws);
        spawnedstain.transform.localScale = Vector3.one * 8;
        spawnedstain.AddComponent<StainBehaviour>();
    }
}
