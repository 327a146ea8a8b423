/*
 * Builds and drives the in-game UI. Init finds UIRoot, HpBarRoot and FlotageRoot and instantiates
 * the main, HP bar, crosshair and flotage panels from Resources. It also creates one game-over
 * panel, chosen by GameMananger's current game type, then hides the game-over panel and crosshair
 * and runs the callback. The game-over panel for the other mode stays null, hence the
 * null-conditional calls. Quitting from the main panel leads to onShowResultView, which returns to
 * the Home scene, going through the result view in single-player mode.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace WildAttack
{
    public class UIManager : Singleton<UIManager>
    {
        public Transform uiRoot;
        private Transform hpBarRoot;
        private Transform flotageRoot;

        private MainPanel mainPanel;
        private GameOverPanel gameOverPanel;
        private GameOverPanelPK gameOverPanelPK;

        private HPBarPanel hpBarPanel;
        private CrossHair crossHair;

        public CanvasScaler uiRootCanvasScaler;

        /// <summary>
        /// Kept from Init and used only when a single-player game is quit.
        /// </summary>
        private UserGameAnalyse1 userGameAnalyse1;

        public void Init(UserGameAnalyse1 _userGameAnalyse1, Action callBack)
        {
            userGameAnalyse1 = _userGameAnalyse1;

            uiRoot = GameObject.Find("UIRoot").transform;
            uiRootCanvasScaler = uiRoot.GetComponent<CanvasScaler>();

            hpBarRoot = GameObject.Find("HpBarRoot").transform;
            flotageRoot = GameObject.Find("FlotageRoot").transform;

            GameObject mainPanelPfb = Resources.Load<GameObject>("UI/MainPanel");
            mainPanel = GameObject.Instantiate(mainPanelPfb, uiRoot).GetComponent<MainPanel>();

            // Init subscribes to the main panel's quit event so that quitting leads to the result
            // or Home flow.
            mainPanel.onQuitCallback += onShowResultView;

            Debug.Log("UImanager:"+Singleton<GameMananger>.GetInstance().CurrentGameType.ToString());
            if (Singleton<GameMananger>.GetInstance().CurrentGameType == GameTypeEnum.SinglePlayer)
            {
                GameObject gameOverPrefb = Resources.Load<GameObject>("UI/GameOverPanel");
                gameOverPanel = GameObject.Instantiate(gameOverPrefb, uiRoot).GetComponent<GameOverPanel>();
            }
            else
            {
                GameObject gameOverPrefbPK = Resources.Load<GameObject>("UI/GameOverPanelPK");
                gameOverPanelPK = GameObject.Instantiate(gameOverPrefbPK, uiRoot).GetComponent<GameOverPanelPK>();
                Debug.Log(gameOverPanelPK==null?"" +
                    "初始化失败":"初始化成功");
            }



            GameObject hpBarPfb = Resources.Load<GameObject>("UI/HPBarPanel");
            hpBarPanel = GameObject.Instantiate(hpBarPfb, hpBarRoot).GetComponent<HPBarPanel>();

            GameObject crossHairPfb = Resources.Load<GameObject>("UI/CrossHairPanel");
            crossHair = GameObject.Instantiate(crossHairPfb, uiRoot).GetComponentInChildren<CrossHair>();

            GameObject flotagePfb = Resources.Load<GameObject>("UI/FlotagePanel");
            // The panel is not stored; if FlotageRoot starts empty, this becomes its first child,
            // which FlotagePool.Init uses as the pool's parent.
            GameObject.Instantiate(flotagePfb, flotageRoot);

            // Only the game-over panel for the current mode exists, so the other reference is null
            // here.
            gameOverPanel?.gameObject.SetActive(false);
            gameOverPanelPK?.gameObject.SetActive(false);
            crossHair.gameObject.SetActive(false);
            callBack.Invoke();
        }

        private void onShowResultView()
        {
            if (Singleton<GameMananger>.GetInstance().CurrentGameType == GameTypeEnum.SinglePlayer)
            {
                Singleton<GameMananger>.GetInstance().OnUploadScore();
                // The score is uploaded before the result view opens, and the Home scene loads
                // only once that view calls back.
                userGameAnalyse1.showResultView(() => { SceneManager.LoadScene("Home"); });
            }
            else
            {
                SceneManager.LoadScene("Home");
            }
        }

        public void ScaleWithScreen()
        {
            // Takes the smaller of width/1280 and height/720 so the whole 1280x720 layout fits.
            // Example: at 1920x1200, factors 1.5 and 1.667 give a scale of 1.5.
            float factorX = (float)Screen.width / 1280;
            float factorY = (float)Screen.height / 720;
            if (factorX < factorY)
                uiRootCanvasScaler.scaleFactor = factorX;
            else
                uiRootCanvasScaler.scaleFactor = factorY;
        }

        public void SetDefaultProcess(bool active)
        {
            mainPanel.SetProcessInfoActive(active);
            hpBarPanel.SetProcessInfoActive(active);
        }

        public void GameOver(bool isWin)
        {
            crossHair.gameObject.SetActive(false);

            if (Singleton<GameMananger>.GetInstance().CurrentGameType == GameTypeEnum.SinglePlayer)
            {
                // The activeSelf check means repeated calls show the panel once, until Restart
                // hides it again.
                if (!gameOverPanel.gameObject.activeSelf)
                {
                    gameOverPanel.gameObject.SetActive(true);
                    gameOverPanel.ShowGameOverPanel(isWin);
                }
            }
            else
            {
                if (!gameOverPanelPK.gameObject.activeSelf)
                {
                    gameOverPanelPK.gameObject.SetActive(true);
                    // Both player avatars are copied from the main panel before the PK result is
                    // shown.
                    gameOverPanelPK.AvatarPlayer1.sprite = mainPanel.UserAvatarPlayer1.sprite;
                    gameOverPanelPK.AvatarPlayer2.sprite = mainPanel.UserAvatarPlayer2.sprite;
                    gameOverPanelPK.ShowGameOverPanelByPK(isWin);
                }
            }
        }

        public void HideMainPanel()
        {
            mainPanel.gameObject.SetActive(false);
            hpBarPanel.gameObject.SetActive(false);
        }

        public void Restart()
        {
            mainPanel.gameObject.SetActive(true);

            var mPanel = mainPanel.GetComponent<MainPanel>();
            // User info is re-rendered only in single-player mode.
            if (Singleton<GameMananger>.GetInstance().CurrentGameType == GameTypeEnum.SinglePlayer)
            {
                mPanel.RenderUserInfo();
            }

            hpBarPanel.gameObject.SetActive(true);
            gameOverPanel?.gameObject.SetActive(false);
            gameOverPanelPK?.gameObject.SetActive(false);
            crossHair.gameObject.SetActive(false);
        }

        public void AddHp()
        {
            hpBarPanel.AddHp();
        }

        public void SubHp()
        {
            hpBarPanel.SubHp();
        }

        public void ResetHpBar()
        {
            hpBarPanel.ResetHpBar();
        }

        /// <summary>
        /// Blends the width and height ratios linearly by matchWidthOrHeight. Example: reference
        /// 1280x720, screen 1920x1080 and match 0.5 give 1.5*0.5 + 1.5*0.5 = 1.5.
        /// </summary>
        private float ScaleFactor =>
            Screen.width / uiRootCanvasScaler.referenceResolution.x * (1 - uiRootCanvasScaler.matchWidthOrHeight) +
            Screen.height / uiRootCanvasScaler.referenceResolution.y * uiRootCanvasScaler.matchWidthOrHeight;

        public Vector2 GetCrossHairPos()
        {
            // Scales the crosshair's anchored position by ScaleFactor, giving its offset in screen
            // pixels.
            return crossHair._rectTransform.anchoredPosition * ScaleFactor;
        }
    }
}
