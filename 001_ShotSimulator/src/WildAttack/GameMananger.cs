/*
 * Runs one round of the wall game: it holds wall health, the per-player scores, the shot mode and
 * the crosshair transforms, and turns aiming input into crosshair and bow rotations. Aiming comes
 * from the keyboard, touch, screen points or sensor rotations. Each path checks a per-player
 * cooldown gate, limits the angles with LimitAngles or LimitCrossHair, and then lets
 * CrossHairTransRaycast turn the bow toward what the crosshair sees. Shots go through ShootOut,
 * which records whether the shot may earn points in AddScore. InitGameType must run before Init,
 * and Init before the rest, because the other methods use the objects Init caches. GameOver
 * freezes play, Update then moves the camera to the game-over view, and ResetMainCamera restores
 * it.
 */
using DG.Tweening;
using VelnoVel;
using o0InfraredLocate;
using o0MagnetometerCalibrater;
using o0NetIMU;
using o0NetLib;
using BelraLio;
using UDS;
using UnityEngine;

namespace WildAttack
{
    /// <summary>
    /// Reached through Singleton&lt;GameMananger&gt;.GetInstance(). ProcessManager resets
    /// barrelTriggerCount and calls GameOver(true) through it.
    /// </summary>
    public class GameMananger : Singleton<GameMananger>
    {
        // 射击方式：固定准星、固定屏幕
        private ShootTypeEnum typeEnum = ShootTypeEnum.FixedScreen;

        // 游戏类型
        [SerializeField]
        private GameTypeEnum gameTypeEnum;

        // 当前游戏类型
        public GameTypeEnum CurrentGameType => gameTypeEnum;

        // 血量
        private int hp;
        public int HP => hp;
        /// <summary>
        /// Read from the wallHp setting in Init and floored to an int. AddHp never lets hp rise
        /// above it.
        /// </summary>
        private int hpMax;
        public int HPMax => hpMax;

        // 游戏积分
        private int totalScore;
        /// <summary>
        /// Running total for the first player. Unlike uploadScore it is not cleared by
        /// OnUploadScore; only Init resets it and SetScore replaces it.
        /// </summary>
        public int TotalScore => totalScore;

        // 上传积分
        private int uploadScore;

        //触屏模式射击检查
        private TouchChecker touchChecker = new TouchChecker();

        //障碍桶触发次数
        public int barrelTriggerCount;

        // 游戏积分
        private int totalScore_2P;

        // 游戏积分
        public int TotalScore_2P => totalScore_2P;

        // 上传积分
        private int uploadScore_2P;

        /// <summary>
        /// The crosshair's world Euler angles as captured in Init. While the game is not over,
        /// LimitAngles and OnRotationUpdate use them as the centre of the aiming range.
        /// </summary>
        private Vector3 originalBowRotation;   // 准星朝向
        private Transform CrossHairTrans;

        private Vector3 originalBowRotation_2P;   // 准星朝向
        private Transform CrossHairTrans_2P;

        // 语言
        private LanguageType languageType;
        public LanguageType Language => languageType;

        // 智能弓速度倍率       
        private float valsaNiaSpeed;
        /// <summary>
        /// The testspeed setting, used as the shot speed when a touch is released.
        /// </summary>
        private float testSpeed;

        /// <summary>
        /// Main camera pose captured in Init. ResetMainCamera puts the camera back to it after the
        /// game-over camera move.
        /// </summary>
        private Vector3 camOriEular;
        private Vector3 camOriPos;
        /// <summary>
        /// Target pose for the camera after GameOver, and the centre of the aim limits while isOver
        /// is set.
        /// </summary>
        private Transform gameOverTrans;

        private Bow bow;
        private Bow bow_2P;
        private Animator wallAnim;

        private ParticleSystem addHpParticle;
        private ParticleSystem failParticle;
        private ParticleSystem victoryParticle;

        private UserGameAnalyse1 userGameAnalyse1;

        /// <summary>
        /// Set by each shot: only valsania shots (bAddCount true) let AddScore count, so touch
        /// shots score nothing until a valsania shot is fired.
        /// </summary>
        private bool bAddCountScore = false;
        /// <summary>
        /// Second-player counterpart, written by ShootOut when the second player shoots.
        /// </summary>
        private bool bAddCountScore_2P = false;

        /// <summary>
        /// Set by GameOver and cleared by ResetMainCamera. While it is true, shots are ignored,
        /// bows are hidden and the aim limits follow the game-over rules.
        /// </summary>
        public bool isOver = false;
        public bool isWin = false;

        private int highScore = 0;

        public Vector3 hitPoint;

        // 射击时间间隔
        float shootSpawn;
        /// <summary>
        /// Update counts both timers down while they are above zero. While a timer lies in (0,
        /// downTime], the aiming methods for that player return early.
        /// </summary>
        float shootSpawn_2P;


        // 初始化游戏类型
        public void InitGameType(GameTypeEnum gameType)
        {
            gameTypeEnum = gameType;
        }

        public void Init(UserGameAnalyse1 _userGameAnalyse1)
        {
            userGameAnalyse1 = _userGameAnalyse1;

            // Camera pose is cached before anything moves it, so ResetMainCamera can restore it
            // later.
            camOriEular = Camera.main.transform.eulerAngles;
            camOriPos = Camera.main.transform.position;
            gameOverTrans = GameObject.Find("GameOver").transform;
            bow = GameObject.Find("Bow").GetComponent<Bow>();

            // Chinese is the fallback for any language other than English or Japanese.
            languageType = LanguageType.CH;
            if (TextAutoLanguage2.GetLanguage() == LanguageEnum.English)
            {
                languageType = LanguageType.EN;
            }
            else if (TextAutoLanguage2.GetLanguage() == LanguageEnum.Japan)
            {
                languageType = LanguageType.JP;
            }
            Debug.Log("languageType:" + languageType);

            CrossHairTrans = GameObject.Find("CrossHairTrans").transform;
            originalBowRotation = CrossHairTrans.eulerAngles;

            // The second bow and crosshair are looked up only in LocalTwoPlayer, which is why
            // InitGameType must come first.
            if(CurrentGameType == GameTypeEnum.LocalTwoPlayer)
            {
                bow_2P = GameObject.Find("Bow_2P").GetComponent<Bow>();
                CrossHairTrans_2P = GameObject.Find("CrossHairTrans_2P").transform;
                originalBowRotation_2P = CrossHairTrans_2P.eulerAngles;
            }

            wallAnim = GameObject.Find("Wall").GetComponent<Animator>();

            // Health starts full. FloorToInt drops any fraction of the setting, so 12.7 gives 12.
            hpMax = Mathf.FloorToInt(Singleton<GameModule>.GetInstance().GetData("wallHp"));
            hp = hpMax;
            totalScore = 0;
            uploadScore = 0;
            barrelTriggerCount = 0;

            totalScore_2P = 0;
            uploadScore_2P = 0;

            shootSpawn = 0;
            shootSpawn_2P = 0;

            // 智能弓速度倍率
            valsaNiaSpeed = Singleton<GameModule>.GetInstance().GetData("speedTimes");
            // 固定镜头速度
            testSpeed = Singleton<GameModule>.GetInstance().GetData("testspeed");

            // 血量特效
            Transform particleTrans = GameObject.Find("finalPos/ParticleTrans").transform;
            addHpParticle = particleTrans.Find("addhp").GetChild(0).GetComponent<ParticleSystem>();
            failParticle = particleTrans.Find("fail").GetChild(0).GetComponent<ParticleSystem>();
            victoryParticle = particleTrans.Find("victory").GetChild(0).GetComponent<ParticleSystem>();

            // Transform changes are pushed to physics before each query, so raycasts see the
            // crosshair's latest rotation.
            Physics.autoSyncTransforms = true;

            // Aim bounds depend on the camera's field of view and the screen size.
            InitForLimitBound();
            // Handlers are added with +=, so each call to Init adds one more pair of touch
            // handlers.
            InitTouchChecker();
        }


        public ShootTypeEnum GetShootType()
        {
            return typeEnum;
        }

        public void SetShootType(ShootTypeEnum type)
        {
            // bow must already be set by Init before any mode is chosen.
            typeEnum = type;

            // 固定屏幕
            if (typeEnum == ShootTypeEnum.FixedScreen)
            {
                // The camera is unparented so it stays still while the bow turns, and the left UI
                // box takes input.
                bow.transform.Find("CameraParent").DetachChildren();
                GameObject.Find("UIBoxLeft").GetComponent<CanvasGroup>().blocksRaycasts = true;
            }
            // 固定准星
            else if (typeEnum == ShootTypeEnum.FixedCrossHair)
            {
                // The camera follows the bow, so the UI crosshair is kept at the screen centre.
                CrossHair.instance._rectTransform.anchoredPosition = new Vector2(0, 0);
                Camera.main.transform.SetParent(bow.transform.Find("CameraParent"));
            }
            else if (typeEnum == ShootTypeEnum.moreScreen)
            {
                // Same as fixed screen, except the left UI box no longer blocks raycasts.
                bow.transform.Find("CameraParent").DetachChildren();
                GameObject.Find("UIBoxLeft").GetComponent<CanvasGroup>().blocksRaycasts = false;
            }
        }

        // 游戏结束
        public void GameOver(bool isWin)
        {
            // isOver is set first; Update, ShootOut and the aim limits check it on their next
            // call.
            isOver = true;
            // On a loss the health is refilled to hpMax instead of being left at zero or below. On
            // a win it is kept.
            hp = isWin ? hp : hpMax;
            this.isWin = isWin;
            // The animator bool is open on a win and dead on a loss. ResetMainCamera clears both.
            wallAnim.SetBool(isWin ? "open" : "dead", true);

            // 结束打碎障碍桶奖励积分
            if (gameTypeEnum == GameTypeEnum.SinglePlayer)
            {
                // Barrel bonus: prop 1's score times (6 - barrelTriggerCount). With a score of 10
                // and 2 barrels triggered that adds 40; above 6 triggers it goes negative. It only
                // counts if the last first-player shot was a valsania shot.
                AddScore(Singleton<StagePropertyModule>.GetInstance().GetData(1).score * (6 - barrelTriggerCount), PlayerTypeEnum.First);
            }

            if (isWin)
            {
                failParticle.Stop();
                victoryParticle.Play();
            }
            else
            {
                failParticle.Play();
                victoryParticle.Stop();

                // The Broken clip is loaded on every loss but played only when sound effects are
                // on.
                AudioSource source = GameObject.Find("ProcessAudioSource").GetComponent<AudioSource>();
                source.clip = Resources.Load<AudioClip>("Process/Broken");
                if (UserSettings.ins.openEffect)
                    source.Play();
            }

            // Two-player scores are never uploaded.
            if (CurrentGameType == GameTypeEnum.SinglePlayer)
            {
                OnUploadScore();
            }
            
            // Marks the level progression as over so its own GameOver runs once.
            Singleton<ProcessManager>.GetInstance().GameOver(false);

            if (!isWin)
            {
                // Enemies are told to stop only on a loss.
                Singleton<EnemyManager>.GetInstance().GameOver();
            }
            Singleton<UIManager>.GetInstance().HideMainPanel();
        }

        /// <summary>
        /// 上传积分
        /// </summary>
        public void OnUploadScore()
        {
            // Zeroed after the upload, so a second call sends nothing. totalScore is untouched.
            if (uploadScore > 0) //有积分并且单机游戏下
            {
                Debug.Log("荒野射击上传的积分为：" + uploadScore);
                RankComp.Instance.uploadSinglePlayerGameRes(uploadScore);
                uploadScore = 0;
            }
        }

        // 扣血
        public void SubHp(int hp)
        {
            // The parameter shadows the field, so this.hp is the wall health and hp is the damage.
            // With 3 health, SubHp(5) leaves -2 and ends the game as a loss, and GameOver then
            // refills the health to hpMax.
            this.hp -= hp;
            Singleton<UIManager>.GetInstance().SubHp();

            // 游戏结束
            if (this.hp <= 0)
            {
                GameOver(false);
            }
        }

        public void AddHp(int hp)
        {
            this.hp += hp;

            // No particle plays when the amount equals the configured wallHp, the amount a full
            // refill uses.
            if (hp != (int)(Singleton<GameModule>.GetInstance().GetData("wallHp")))
                addHpParticle.Play();

            // 满血
            if (this.hp > hpMax)
            {
                this.hp = hpMax;
            }

            // Compares the amount added, not the resulting health. With hpMax 10 and hp 4,
            // AddHp(10) clamps to 10 and resets the bar, but AddHp(6) also reaches 10 without
            // resetting it.
            if (hp == hpMax)
            {
                Singleton<UIManager>.GetInstance().ResetHpBar();
            }

            Singleton<UIManager>.GetInstance().AddHp();
        }

        /// <summary>
        /// 增加积分
        /// </summary>
        /// <param name="score"></param>
        /// <param name="playerTypeEnum"></param>
        public void AddScore(int score, PlayerTypeEnum playerTypeEnum = PlayerTypeEnum.First)
        {
            if(playerTypeEnum == PlayerTypeEnum.First)
            {
                // Points are dropped unless this player's last shot came from the valsania.
                if(!bAddCountScore) return;

                // totalScore is the shown total; uploadScore waits for OnUploadScore.
                totalScore += score;
                uploadScore += score;
            }
            else
            {
                if(!bAddCountScore_2P) return;

                totalScore_2P += score;
                uploadScore_2P += score;
            }
        }

        /// <summary>
        /// 设置第一个玩家的积分
        /// </summary>
        /// <param name="score"></param>
        public void SetScore(int score)
        {
            // uploadScore is not touched, so points not yet uploaded are kept.
            this.totalScore = score;
            this.barrelTriggerCount = 0;

            if (CurrentGameType == GameTypeEnum.LocalTwoPlayer)
            {
                //第二个玩家积分也要赋值，保证新对局开始后，第二个玩家的分数不会有变化
                this.totalScore_2P = score;
            }            
        }

        public void Update()
        {
            if (CurrentGameType == GameTypeEnum.LocalTwoPlayer)
            {
                // Bows are hidden while the game is over and shown again once ResetMainCamera
                // clears isOver.
                bow.gameObject.SetActive(!isOver);
                bow_2P.gameObject.SetActive(!isOver);
            }
            else
            {
                bow.gameObject.SetActive(!isOver);
            }

            // Background music on the camera follows the openBGM setting every frame. It is
            // started or stopped whenever the two disagree.
            if (!Camera.main.GetComponent<AudioSource>().isPlaying)
            {
                if(UserSettings.ins.openBGM)
                    Camera.main.GetComponent<AudioSource>().Play();
            }
            else
            {
                if (!UserSettings.ins.openBGM)
                    Camera.main.GetComponent<AudioSource>().Stop();
            }

            if (shootSpawn > 0)
            {
                // A timer can end slightly below zero, and the cooldown gates treat that as no
                // cooldown.
                shootSpawn -= Time.deltaTime;
            }

            if (shootSpawn_2P > 0)
            {
                shootSpawn_2P -= Time.deltaTime;
            }

            // Touch input is polled only in touch mode, and it reaches the handlers added in
            // InitTouchChecker.
            if (BowCamera.isTouchMode)
                touchChecker.Update();

            // GameOver时，镜头往障碍移动
            if (isOver)
            {
                // Lerp with factor 2·deltaTime moves the camera a share of the remaining distance
                // each frame, about 3.3% at 60 fps, so it slows as it nears the target.
                Camera.main.transform.position = Vector3.Lerp(Camera.main.transform.position, gameOverTrans.position, 2 * Time.deltaTime);
                Camera.main.transform.eulerAngles = Vector3.Lerp(Camera.main.transform.eulerAngles, gameOverTrans.eulerAngles, 2 * Time.deltaTime);

                // Once the camera is within 0.01 units, the UI is told the result. The check runs
                // on every frame while isOver is set, so this keeps firing while the camera stays
                // there.
                if (Vector3.Distance(Camera.main.transform.position, gameOverTrans.position) < 0.01f)
                {
                    Singleton<UIManager>.GetInstance().GameOver(isWin);
                    InitForLimitBound();
                }
            }
        }


        public void ResetMainCamera()
        {
            // isOver is cleared before ResetAim so that ResetAim takes its in-play branch and
            // turns the bow as well.
            isOver = false;
            InitForLimitBound();

            ResetAim(PlayerTypeEnum.First);

            if(CurrentGameType == GameTypeEnum.LocalTwoPlayer)
            {
                ResetAim(PlayerTypeEnum.Second);
            }

            // 重置墙状态
            wallAnim.SetBool("dead", false);
            wallAnim.SetBool("open", false);
            failParticle.Stop();
            // Clear removes particles already emitted, which Stop alone lets finish.
            failParticle.Clear();
            victoryParticle.Stop();
            victoryParticle.Clear();

            Camera.main.transform.position = camOriPos;
            Camera.main.transform.eulerAngles = camOriEular;
        }



        /// <summary>
        /// Keyboard aiming: each axis value is halved and used as degrees of turn this frame for
        /// the chosen player's crosshair.
        /// </summary>
        private void UpdateBowUnityEditor(PlayerTypeEnum playerTypeEnum = PlayerTypeEnum.First)
        {
            float timeElapse = playerTypeEnum == PlayerTypeEnum.First ? shootSpawn : shootSpawn_2P;
            // Cooldown gate: after SetShootSpawn(1.0) with downTime 0.5, aiming works for the
            // first 0.5 s, is frozen for the last 0.5 s, and works again once the timer passes
            // zero.
            if (timeElapse <= Singleton<GameModule>.GetInstance().GetData("downTime") && timeElapse > 0) return;
            var mouseX = UnityEngine.Input.GetAxis("Horizontal") / 2.0f;    // 键盘左右输入
            var mouseY = UnityEngine.Input.GetAxis("Vertical") / 2.0f;    // 键盘上下输入
            if (mouseX != 0 || mouseY != 0)
            {
                var trans = playerTypeEnum == PlayerTypeEnum.First ? CrossHairTrans : CrossHairTrans_2P;
                if (isOver)
                {
                    // During game over the angles are only nudged back toward the view by
                    // LimitCrossHair, whose raycast also turns the bow.
                    trans.eulerAngles = LimitCrossHair(new Vector3(trans.eulerAngles.x - mouseY, trans.eulerAngles.y + mouseX, 0.0f), playerTypeEnum);
                    Debug.Log(string.Format("isOver:{0}",isOver));
                }
                else
                {
                    trans.eulerAngles = LimitAngles(new Vector3(trans.eulerAngles.x - mouseY, trans.eulerAngles.y + mouseX, 0.0f));
                    CrossHairTransRaycast(playerTypeEnum);
                }
            }
        }

        #region 触屏模式
        private void InitTouchChecker()
        {
            // Touch aiming and shooting drive only the first player's crosshair and bow.
            touchChecker.onMoved += (t, isOnUI) =>
            {
                if (isOnUI)
                {
                    return;
                }
                if (shootSpawn <= Singleton<GameModule>.GetInstance().GetData("downTime") && shootSpawn > 0) return;
                // The crosshair moves only when rawPosition minus this frame's deltaPosition is
                // not zero.
                var tt = t.rawPosition - t.deltaPosition;
                if (tt.x != 0 || tt.y != 0)
                {
                    if (isOver)
                    {
                        // Drag in pixels times deltaTime gives the degrees of turn. Dragging up
                        // lowers the pitch value, which tilts the aim up, and dragging right turns
                        // right.
                        CrossHairTrans.eulerAngles = LimitCrossHair(new Vector3(CrossHairTrans.eulerAngles.x - t.deltaPosition.y * Time.deltaTime,
                            CrossHairTrans.eulerAngles.y + t.deltaPosition.x * Time.deltaTime, 0.0f));
                    }
                    else
                    {
                        CrossHairTrans.eulerAngles = LimitAngles(new Vector3(CrossHairTrans.eulerAngles.x - t.deltaPosition.y * Time.deltaTime,
                           CrossHairTrans.eulerAngles.y + t.deltaPosition.x * Time.deltaTime, 0.0f));
                        CrossHairTransRaycast();
                    }
                }
            };

            touchChecker.onEnded += (t, isOnUI) =>
            {
                if (isOnUI)
                {
                    return;
                }
                // A touch release fires at the testspeed setting with bAddCount false, so AddScore
                // gives such shots no points.
                ShootOut(testSpeed, false);
            };
        }
        #endregion

        // 重置自动辅助瞄准(ValsaNia)
        public void ResetAim(PlayerTypeEnum playerTypeEnum = PlayerTypeEnum.First)
        {
            bool bFirstPlayer = playerTypeEnum == PlayerTypeEnum.First;
            // These locals shadow the fields, so the rest of the method works on the chosen
            // player's crosshair and bow.
            Transform CrossHairTrans = bFirstPlayer ? this.CrossHairTrans : this.CrossHairTrans_2P;
            Bow bow = bFirstPlayer ? this.bow : this.bow_2P;
            // 智能弓自动瞄准
            if (ValsaNiaController.Instance && ValsaNiaController.Instance.IsBluetoothModuleInited())
            {
                // With a valsania connected, recentre the crosshair and bow locally, then
                // recalibrate the sensor: the 9-axis identity or the infrared offset in single
                // player, and the per-player infrared offset in two-player.
                CrossHairTrans.localRotation = Quaternion.Euler(Vector3.zero);
                bow.transform.localRotation = CrossHairTrans.localRotation;
                if (CurrentGameType == GameTypeEnum.SinglePlayer)
                {
                    if(AimHandler.ins.bRuning9Axis())
                    {
                        AimHandler.ins.DoIdentity();
                    }
                    else InfraredDemo._ins?.OnClick_SetAdjustPointsOffset_full();
                }
                else
                {
                    InfraredDemo._ins?.SetAdjustPointsOffset_full((PlayerType)(bFirstPlayer ? 0 : 1));
                }
            }
            else
            {
                // Without a connected valsania the crosshair is zeroed. The bow is turned to match
                // only while play is on.
                if (isOver)
                {
                    CrossHairTrans.localEulerAngles = Vector3.zero;
                }
                else
                {
                    CrossHairTrans.localEulerAngles = Vector3.zero;
                    bow.transform.eulerAngles = CrossHairTrans.eulerAngles;
                }
            }
        }

        public void SetHighScore(int score)
        {
            highScore = score;
        }

        public int GetHighScore()
        {
            return highScore;
        }

        /// <summary>
        /// 获取屏幕点位置，更新准星转动位置
        /// </summary>
        /// <param name="point"></param>
        public void OnScreenPointUpdate(Vector2 point, PlayerTypeEnum playerTypeEnum = PlayerTypeEnum.First)
        {
            var gameModule = Singleton<GameModule>.GetInstance();
            if (gameModule == null)
            {
                return;
            }
            float timeElapse = playerTypeEnum == PlayerTypeEnum.First ? shootSpawn : shootSpawn_2P;
            // Same cooldown gate as the other aiming paths, using this player's timer.
            if (timeElapse <= gameModule.GetData("downTime") && timeElapse > 0) return;
            var c = Camera.main;
            if (c == null)
            {
                return;
            }
            // 屏幕位置转世界位置
            Transform cu = playerTypeEnum == PlayerTypeEnum.First ? CrossHairTrans : CrossHairTrans_2P;
            if (cu == null)
            {
                return;
            }
            var ray = c.ScreenPointToRay(point);
            // A point 200 units along the ray through the screen point. The crosshair is rotated
            // to face it from the camera's position, not from its own.
            Vector3 p = ray.GetPoint(200.0f);

            // 设置准星朝向
            var a = Quaternion.LookRotation(p - c.transform.position);
            cu.rotation = a;

            CrossHairTransRaycast(playerTypeEnum);
        }

        /// <summary>
        /// 设置准星旋转
        /// </summary>
        /// <param name="rotation"></param>
        public void OnRotationUpdate(Quaternion rotation, PlayerTypeEnum playerTypeEnum = PlayerTypeEnum.First)
        {
            var trans = playerTypeEnum == PlayerTypeEnum.First ? CrossHairTrans : CrossHairTrans_2P;
            if (trans == null)
            {
                return;
            }
            float timeElapse = playerTypeEnum == PlayerTypeEnum.First ? shootSpawn : shootSpawn_2P;
            if (timeElapse <= Singleton<GameModule>.GetInstance().GetData("downTime") && timeElapse > 0 ) return;
            // Centre of the aim range: the game-over pose while isOver is set, otherwise the
            // crosshair's starting angles.
            Vector3 dstAngles = isOver ? gameOverTrans.eulerAngles : originalBowRotation;

            // Each non-zero centre angle becomes a negative offset, so 350 becomes -10, while 0
            // stays 0.
            Vector3 original = Vector3.zero;
            if (dstAngles.x != 0.0f)
            {
                original.x = dstAngles.x - 360.0f;
            }
            if (dstAngles.y != 0.0f)
            {
                original.y = dstAngles.y - 360.0f;
            }

            // Sensor angles are doubled, so turning the device 10 degrees turns the aim 20.
            float sense = 2.0f; // 灵敏度

            Vector3 angles = rotation.eulerAngles;
            // Angles above 180 are made negative so small turns stay small either way. A yaw of
            // 355 becomes -5, then -10 after doubling, and with a centre yaw of 350 the result is
            // -20.
            angles.x = angles.x > 180f ? angles.x - 360f : angles.x;
            angles.y = angles.y > 180f ? angles.y - 360f : angles.y;
            angles = new Vector3(angles.x * sense, angles.y * sense, angles.z * sense) + original;
            if (isOver)
            {
                // 挑战模式，朝向限制在障碍物上
                trans.eulerAngles = LimitCrossHair(angles, playerTypeEnum);
            }
            else
            {
                trans.eulerAngles = LimitAngles(angles);
                CrossHairTransRaycast(playerTypeEnum);
            }
        }

        /// <summary> 
        /// 射线检测
        /// </summary>
        private Vector3 CrossHairTransRaycast(PlayerTypeEnum playerTypeEnum = PlayerTypeEnum.First)
        {
            var trans = playerTypeEnum == PlayerTypeEnum.First ? CrossHairTrans : CrossHairTrans_2P;
            Bow bow = playerTypeEnum == PlayerTypeEnum.First ? this.bow : this.bow_2P;
            RaycastHit hitInfo;
            Vector3 lookAtV3;
            // (-2) << layer sets every bit above the Plane layer's index, so the ray ignores Plane
            // and every lower-numbered layer and hits up to 100 units away.
            if (Physics.Raycast(new Ray(trans.position, trans.forward), out hitInfo, 100f, (-2) << LayerMask.NameToLayer("Plane")))
            {
                lookAtV3 = hitInfo.point;
            }
            else
            {
                // On a miss the bow aims at the point 100 units along the crosshair's forward.
                lookAtV3 = trans.position + trans.forward * 100f;
            }

            bow.transform.LookAt(lookAtV3);

            // Pushes the bow's new rotation to physics right away, so later queries in this frame
            // see it.
            Physics.SyncTransforms();

            return lookAtV3;
        }

        // 限制镜头和射线朝向
        public Vector3 LimitCrossHair(Vector3 angles, PlayerTypeEnum playerTypeEnum = PlayerTypeEnum.First)
        {
            // Projects the current aim point, taken before these angles are applied, into viewport
            // space, where 0 to 1 on both axes is visible. The raycast also turns the bow.
            Vector3 viewPos = Camera.main.WorldToViewportPoint(CrossHairTransRaycast(playerTypeEnum));
            if (!(viewPos.x > 0 && viewPos.x < 1 && viewPos.y > 0 && viewPos.y < 1))
            {
                // Each axis outside the view moves the angle one degree back toward it. A point
                // left of the view adds one to yaw, a point below subtracts one from pitch, and
                // inside the view the angles come back unchanged.
                if (viewPos.x < 0)
                {
                    angles.y++;
                }
                else if (viewPos.x > 1)
                {
                    angles.y--;
                }

                if (viewPos.y < 0)
                {
                    angles.x--;
                }
                else if (viewPos.y > 1)
                {
                    angles.x++;
                }
            }

            return angles;
        }

        /// <summary>
        /// 射击
        /// 智能弓模式
        /// </summary>
        /// <param name="speed">灌注力度转换为竖直方向上的速度，水平方向上速度固定</param>
        public void OnModuleShooting(float speed, PlayerTypeEnum playerTypeEnum = PlayerTypeEnum.First)
        {
            // With speed 5 and a speedTimes setting of 2, the bow shoots at 10. bAddCount true
            // lets the shot score.
            ShootOut(speed * valsaNiaSpeed, true, playerTypeEnum);
        }


        // 射击
        private void ShootOut(float speed, bool bAddCount = false, PlayerTypeEnum playerTypeEnum = PlayerTypeEnum.First)
        {
            if (isOver) return;

            if(playerTypeEnum == PlayerTypeEnum.First)
            {
                // Every shot overwrites the flag, so the latest shot decides whether AddScore
                // counts points.
                bAddCountScore = bAddCount;
                if(bAddCount && CurrentGameType == GameTypeEnum.SinglePlayer){
                    // Shots are reported to the analysis object only for valsania shots in single
                    // player.
                    userGameAnalyse1?.changeShootingCount(1);
                }

                if (CrossHairTrans)
                {
                    bow.Shoot(speed, CrossHairTrans);
                }
            }
            else{
                bAddCountScore_2P = bAddCount;
                
                if (CrossHairTrans_2P)
                {
                    bow_2P.Shoot(speed, CrossHairTrans_2P);
                }
            }
        }

        /// <summary>
        /// Sets the cooldown that Update counts down and the aiming gates read.
        /// </summary>
        public void SetShootSpawn(float spawn, PlayerTypeEnum playerTypeEnum = PlayerTypeEnum.First)
        {
            if(playerTypeEnum == PlayerTypeEnum.First)
            {
                shootSpawn = spawn;
            }
            else
            {
                shootSpawn_2P = spawn;
            }
        }


        
        /// <summary>
        /// Pixel distances and half-angles in degrees, computed by InitForLimitBound from the
        /// camera's vertical field of view and the screen size.
        /// </summary>
        private float _screenHeightHalf;
        private float _screenNormal;
        private float _rangeRotateY ;
        private float _rangeRotateX ;
        
        private void InitForLimitBound()
        {
            var a = Camera.main;
            
            // Unity's fieldOfView is vertical, so half of it is the pitch half-angle.
            _rangeRotateX = a.fieldOfView / 2f;
            
            var _screenHalf = (Screen.width/2f);
            _screenHeightHalf = (Screen.height/2f);
            
            // Distance in pixels from the eye to the screen plane. With a field of view of 60 and
            // a height of 1080, this is 540 / tan 30° ≈ 935.3.
            _screenNormal = _screenHeightHalf / Mathf.Tan(_rangeRotateX/180f*Mathf.PI); // 计算屏幕上下边缘到屏幕中心的距离在屏幕中间与屏幕距离上之间的投影
            // Horizontal half-angle. With a width of 1920 it is atan(960 / 935.3) ≈ 45.7 degrees.
            _rangeRotateY = Mathf.Atan(_screenHalf / _screenNormal) / Mathf.PI * 180f;
        }
        
        // 限制镜头角度
        public Vector3 LimitAngles(Vector3 angles)
        {
            // Recomputed on every call, so a changed screen size or field of view takes effect at
            // once.
            InitForLimitBound();
            
            Vector3 dstAngles = isOver ? gameOverTrans.eulerAngles : originalBowRotation;

            //看右为正方向,需要增加一个判定
            angles.y = angles.y > 180f ? angles.y - 360f : angles.y;
            // Both angles are wrapped into -180..180 first, so 350 becomes -10.
            angles.x = angles.x > 180f ? angles.x - 360f : angles.x;
            
            // Yaw is clamped to ±_rangeRotateY around dstAngles.y - 360. With a centre yaw of 350
            // and a half-angle of 45.7, the range is -55.7 to 35.7.
            float yaw = angles.y;
            float pitch = angles.x;

            //偏航角限制
            angles.y = Mathf.Clamp(yaw, -_rangeRotateY + (dstAngles.y - 360f), _rangeRotateY + (dstAngles.y - 360f));

            // During game over the pitch is held to -15..45; in play it is held to -30..30.
            if(isOver)
            {
                // 挑战模式
                if (angles.x < -15)
                {
                    angles.x = -15;
                }

                if (angles.x > 45)
                {
                    angles.x = 45;
                }
            }
            else if (Mathf.Abs(pitch) > Mathf.Abs(30))
            {
                // The sign is kept past ±30, so a pitch of 42 gives 30 and -50 gives -30.
                angles.x = 30 * (pitch > 0.0f ? 1 : -1);
            }
             
            // outBoundIndex shows which edge the aim is against. It is 0 within 0.5 degrees of the
            // left yaw limit, 1 near the right, 2 for pitch below -29.5, 3 for pitch above 29.5,
            // and -1 otherwise. Yaw is checked first, so a corner reports 0 or 1.
            if (angles.y < -(_rangeRotateY) + (dstAngles.y - 360f) + 0.5f) 
            {
                outBoundIndex = 0;
            }
            else if(angles.y > (_rangeRotateY) + (dstAngles.y - 360f) - 0.5f)
            {
                outBoundIndex = 1;
            }
            else if (angles.x < -29.5f)
                outBoundIndex = 2;
            else if( angles.x > 29.5f)
                outBoundIndex = 3;
            else outBoundIndex = -1;

            return angles;
        }
        
        //标记指针在2D中指向的方向
        public int outBoundIndex  = -1;
    }
}
