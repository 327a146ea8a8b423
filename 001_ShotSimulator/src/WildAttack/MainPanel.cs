using System;
#if UNITY_IOS
using AppleAuth;
using AppleAuth.Enums;
#endif

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace WildAttack
{
    public class MainPanel : MonoBehaviour
    {
        [SerializeField] private UnityEngine.UI.Button _btnConnect;
        [SerializeField] private Text textMacAddress;
        [SerializeField] private Text textBattery;
        [SerializeField] private Button _btnCalibrateGyr;
        [SerializeField] private Button _btnCalibrateMag;
        [SerializeField] private Button _btnResetAim;
        //主测-瞄准-归位点
        [SerializeField] private Button _btnCalibrationOffset;
        //副测-瞄准-归位点
        [SerializeField] private Button _btnCalibrationOffset_2P;
        [SerializeField] private Button _btnStartRotationSensor;
        [SerializeField] private Button _btnStopRotationSensor;

        [SerializeField] private Button _btnStartShootingSensor;
        [SerializeField] private Button _btnStopShootingSensor;
        [SerializeField] private Button _btnChangeShootType;

        [SerializeField] private InputField _inputFieldGameID;
        [SerializeField] private InputField _inputFieldChannelID;
        [SerializeField] private InputField _inputFieldUsername;
        [SerializeField] private InputField _inputFieldPassword;

        [SerializeField] private Button _btnLogin;
        [SerializeField] private Button _btnLogout;
        [SerializeField] private Button _btnGetUserInfo;

        //登录信息
        [SerializeField] private Image _imgAvatar;
        [SerializeField] private Text _textNickname;
        [SerializeField] private Text _textGender;

        [SerializeField] private Text btnConnectText;

        [SerializeField] private GameObject _processObj;
        [SerializeField] private Text _textProcessTitle;

        [SerializeField] private Text _textProcess;

        [SerializeField] private Text _textEnemy;

        [SerializeField] private Text _textHighScore;

        [SerializeField] private Text _textHpBarTitle;
        [HideInInspector] public Image UserAvatarPlayer1 => _imgUserAvatar;
        [HideInInspector] public Image UserAvatarPlayer2 => _imgUserAvatar_2P;
        [SerializeField] private Button _btnQuit;

        // 本机玩家的信息
        [SerializeField] private Image _imgUserAvatar;
        [SerializeField] private Text _textUserNickname;
        [SerializeField] private Text _textUserRecordScore;

        [SerializeField] private GameObject _info_2P;
        // 本机玩家的信息 - 双人模式相关
        [SerializeField] private Text _textHighScore_2P;
        [SerializeField] private Image _imgUserAvatar_2P;
        [SerializeField] private Text _textUserNickname_2P;
        [SerializeField] private Text _textUserRecordScore_2P;
        void Start()
        {
            btnConnectText.text = "<color=blue>未连接</color>（点击连接）";
            if (Singleton<GameMananger>.GetInstance().CurrentGameType == GameTypeEnum.LocalTwoPlayer)
            {
                _textHighScore.text = Singleton<StringModule>.GetInstance().GetData("score") + "：";
                _textHighScore_2P.text = Singleton<StringModule>.GetInstance().GetData("score") + "：";
            }
            else
            {
                _textHighScore.text = Singleton<StringModule>.GetInstance().GetData("highScore") + "：";
            }

            textBattery.color = new Color(1, 1, 1, 0);
            textMacAddress.color = new Color(1, 1, 1, 0);
            _textProcessTitle.text = Singleton<StringModule>.GetInstance().GetData("wave") + ":";
            Transform wall = GameObject.Find("Wall").transform;
            Vector2 pos = Camera.main.WorldToScreenPoint(wall.position);

            RegistEvent();
            _btnResetAim.GetComponentInChildren<Text>().text = Singleton<StringModule>.GetInstance().GetData("resetAim");

            // 只要不是双人pk就渲染一个玩家的
            if (Singleton<GameMananger>.GetInstance().CurrentGameType == GameTypeEnum.LocalTwoPlayer)
            {
                RenderUserInfoByLocalTwoPlayer();
            }
            else
            {
                RenderUserInfo();
            }
        }
        // 渲染和添加的玩家的游戏信息
        public void RenderUserInfo()
        {
            RoleMgr.SetAvatarToImage(_imgUserAvatar, LoginMgr.myUserInfo.avatarID, LoginMgr.myUserInfo.avatarUrl);
            _textUserNickname.text = LoginMgr.myUserInfo.nickname + "  ";
            float score = 0;
            if (LoginMgr.myUserInfo.timeLimitGameScores.ContainsKey("WildAttack"))
            {
                score = LoginMgr.myUserInfo.timeLimitGameScores["WildAttack"];
            }
            _textUserRecordScore.text = score.ToString();
        }

        // 渲染和添加的玩家的游戏信息 （双游-1本地设备分出来一个 和 双人pk的自己的信息
        public void RenderUserInfoByLocalTwoPlayer()
        {
            _info_2P.SetActive(true);

            _textUserNickname.text = "Player-1";
            _textUserNickname_2P.text = "Player-2";

            RoleMgr.SetAvatarToImage(_imgUserAvatar, 0 , "");
            RoleMgr.SetAvatarToImage(_imgUserAvatar_2P, 0 , "");

            float score = 0;
            _textUserRecordScore.text = score.ToString();
            _textUserRecordScore_2P.text = score.ToString();
        }
        // 只有双人模式才需要刷新一下展示的数据
        public void UpdateUserInfo()
        {
            _textUserRecordScore.text = Singleton<GameMananger>.GetInstance().TotalScore.ToString();
            _textUserRecordScore_2P.text = Singleton<GameMananger>.GetInstance().TotalScore_2P.ToString();
        }
        private void Update()
        {
            UpdateProcess();

            // 双人模式增加自己的
            if ( Singleton<GameMananger>.GetInstance().CurrentGameType == GameTypeEnum.LocalTwoPlayer )
            {
                UpdateUserInfo();
            }
        }
        private void RegistEvent()
        {
            if (CommonConfig.StandaloneModeOrPlatformB == true)
            {
                // PC独立端 需要隐藏的 
                _btnResetAim.gameObject.SetActive(false);
            }
            else
            {
                if (BluetoothAim.ins && BluetoothAim.ins.isMainConnectToInfraredDevice()) // 用红外的
                {
                    _btnResetAim.gameObject.SetActive(false);
                    _btnCalibrationOffset.gameObject.SetActive(true);

                    _btnCalibrationOffset.onClick.AddListener(() =>
                    {
                        AudioMgr.ins.PlayBtn();
                        OnClick_ResetAim();
                    });

                    // 开启了双人游戏标记 开启了副测-瞄准-归位点功能
                    if (SceneManager.GetActiveScene().name == "WildAttackDouble" && CommonConfig.bDisplayTwoPlayerGames && _btnCalibrationOffset_2P != null)
                    {
                        _btnCalibrationOffset_2P.gameObject.SetActive(true);

                        _btnCalibrationOffset_2P.onClick.AddListener(() =>
                        {
                            AudioMgr.ins.PlayBtn();
                            OnClick_ResetAim_2P();
                        });
                    }
                }
                else // 用悬浮窗的  - 归位
                {

                    _btnResetAim.onClick.AddListener(() =>
                    {
                        if (_btnResetAim.GetComponent<LongPressMonitor>().isLongPress == true)
                        {
                            return;
                        }
                        OnClick_ResetAim();
                    });
                    _btnResetAim.gameObject.AddComponent<LongPressMonitor>().onLongPress += () => {
                        AudioMgr.ins?.PlayBtn();
                        if (SB_EventSystem.ins) {
                            SB_EventSystem.ins.AwakenSimulateMouse();
                        }
                    };
                }
            }
            _btnQuit.onClick.AddListener(OnClick_Quit);
        }
        private void OnClick_Quit()
        {
            AudioMgr.ins.PlayBtn();
            onQuitCallback?.Invoke();
        }
        public Action onQuitCallback;
        public void OnClick_ResetAim()
        {
            AudioMgr.ins.PlayBtn();
            AutoResetView.DoIdentity();
        }

        public void OnClick_ResetAim_2P()
        {
            AudioMgr.ins.PlayBtn();
            // 已经存在提示 就不要再重复生成了
            if (GameObject.Find("AutoResetViewNewRight"))
            {
                    return;
            }
            // 生成提示
            var obj = GameObject.Instantiate<GameObject>(Resources.Load<GameObject>("AutoResetViewNew"));
            obj.name = "AutoResetViewNewRight";
            var component = obj.GetComponent<AutoResetViewNew>();
            component.setTextKey("new-user-guider_tip_视角归位-瞄准-infraredD");

            component.setPosRight();

            component.action_OnDestroy += () =>
            {
                // 场景-双人-场景中调用副机的归位
                if (SceneManager.GetActiveScene().name == "WildAttackDouble")
                {
                    Singleton<GameMananger>.GetInstance().ResetAim(PlayerTypeEnum.Second);
                }
            };
        }
        public void UpdateProcess()
        {
            if (Singleton<ProcessManager>.GetInstance().CurrLevel <= 0)
            {
                return;
            }
            _textProcess.text = string.Format("{0}/{1}", Singleton<ProcessManager>.GetInstance().CurrLevel > Singleton<ProcessModule>.GetInstance().processDataDic.Count ? Singleton<ProcessModule>.GetInstance().processDataDic.Count : Singleton<ProcessManager>.GetInstance().CurrLevel, Singleton<ProcessModule>.GetInstance().processDataDic.Count);
        }

        public void SetProcessInfoActive( bool active )
        {
            _processObj.gameObject.SetActive(active);
            _textEnemy.gameObject.SetActive(active);
        }
    }
}
