/*
 * Drives the game-over screen: ShowGameOverPanel fills localized labels, shows the current score
 * and keeps the best "WildAttack" score in the user's saved info, and the two buttons either
 * upload the score and return to Home or reset the running game in place. While enabled, the panel
 * holds an open locker on SimulateMouseController.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace WildAttack
{
    public class GameOverPanel : MonoBehaviour
    {
        [SerializeField] private Image img_gameOver;
        [SerializeField] private Button btn_restart;
        [SerializeField] private Button btn_back;
        [SerializeField] private Text text_restart;
        [SerializeField] private Text text_back;
        [SerializeField] private Text text_highScoreTitle;
        [SerializeField] private Text text_highScore;
        [SerializeField] Text text_currScoreTitle;
        [SerializeField] Text text_currScore;
        [SerializeField] private Text text_endGame;

        private void Start()
        {
            RegisterEvent();
        }

        private void OnEnable()
        {
            // The locker is keyed by this panel, so OnDisable removes the same entry it added.
            SimulateMouseController.ins?.AddOpenLocker(this);
        }

        private void OnDisable()
        {
            SimulateMouseController.ins?.RemoveOpenLocker(this);
        }

        private void RegisterEvent()
        {
            btn_restart.onClick.AddListener(OnBtnRestartClick);
            btn_back.onClick.AddListener(OnBtnBackClick);
        }

        private void OnBtnBackClick()
        {
            AudioMgr.ins.PlayBtn();
            Singleton<GameMananger>.GetInstance().OnUploadScore();
            // The scene loads only from the callback, after the result view has been shown.
            UserGameAnalyse1.Instance.showResultView(() =>
            {
                SceneManager.LoadScene("Home");
            });
        }

        private void OnBtnRestartClick()
        {
                    AudioMgr.ins.PlayBtn();
            //重置摄像机
            Singleton<GameMananger>.GetInstance().ResetMainCamera();

            //摧毁敌人
            //敌对方全部删除
            Singleton<GameMananger>.GetInstance().AddHp((int)Singleton<GameModule>.GetInstance().GetData("wallHp"));
            Singleton<GameMananger>.GetInstance().SetScore(0);
            // Iterating from the end keeps indices valid if ResetEnemy removes entries from
            // enemyList.
            for (int i = Singleton<EnemyManager>.GetInstance().enemyList.Count - 1; i >= 0; i--)
            {
                Singleton<EnemyManager>.GetInstance().enemyList[i].ResetEnemy();
            }
            // All three pools are recycled after the enemies are reset and before RestartLevel
            // runs.
            Singleton<EnemyPool>.GetInstance().RecycleAll();
            Singleton<BalloonPool>.GetInstance().RecycleAll();
            Singleton<FlotagePool>.GetInstance().RecycleAll();

            //重开当前关卡
            Singleton<ProcessManager>.GetInstance().RestartLevel();

            //显示界面
            Singleton<UIManager>.GetInstance().Restart();
        }

        public void ShowGameOverPanel(bool isWin)
        {
            text_restart.text = Singleton<StringModule>.GetInstance().GetData("restart");
            text_back.text = Singleton<StringModule>.GetInstance().GetData("back");
            text_currScoreTitle.text = Singleton<StringModule>.GetInstance().GetData("score") + "：";
            text_currScore.text = Singleton<GameMananger>.GetInstance().TotalScore.ToString();

            float highScore = 0;
            // A missing key counts as a high score of 0.
            if (LoginMgr.myUserInfo.timeLimitGameScores.ContainsKey("WildAttack"))
            {
                highScore = LoginMgr.myUserInfo.timeLimitGameScores["WildAttack"];
            }

            // Only a strictly higher score is stored and saved: with 120 stored, a score of 150
            // saves 150, while 120 leaves it unchanged.
            if (Singleton<GameMananger>.GetInstance().TotalScore > highScore)
            {
                highScore = Singleton<GameMananger>.GetInstance().TotalScore;
                LoginMgr.myUserInfo.timeLimitGameScores["WildAttack"] = highScore;
                LoginMgr.myUserInfo.Save();
            }

            text_highScoreTitle.text = Singleton<StringModule>.GetInstance().GetData("highScore") + "：";
            text_highScore.text = highScore.ToString();
            // Called after the labels are filled and any new record is saved.
            GameOverInterface.OnGameOver(GameMgr.gameType);
        }
    }
}
