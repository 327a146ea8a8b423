/*
 * Runs the two-player versus game-over panel: it shows both players' scores with a victory, defeat
 * or draw label each, and wires the restart and back buttons. While enabled it registers itself as
 * an open lock on the simulated mouse controller and switches the infrared input to single-point
 * mode, undoing both in OnDisable. Back loads the Home scene, while restart resets the running
 * match in place through the game, enemy, pool, process and UI singletons without reloading the
 * scene.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
using Newtonsoft.Json.Linq;
namespace WildAttack
{
    public class GameOverPanelPK : MonoBehaviour
    {
        // 玩家的头像
        public Image AvatarPlayer1;
        public Image AvatarPlayer2;

        [SerializeField] private Button btn_restart;
        [SerializeField] private Button btn_back;
        [SerializeField] private Text text_restart;
        [SerializeField] private Text text_back;

        [SerializeField] private Text text_currScoreTitle;
        [SerializeField] private Text text_currScorePlayer1 , text_currScorePlayer2;
        // 输赢结果显和游戏结果总分数
        [SerializeField] private Text text_ResultPlayer1, text_ResultPlayer2 ;
         
        // Start is called before the first frame update
        void Start()
        {
            RegisterEvent();
        }
        private void OnEnable() {
            // The "?." calls are skipped when either instance is missing; the panel itself is the
            // lock key, so OnDisable removes the same entry.
            SimulateMouseController.ins?.AddOpenLocker( this );
            InfraredDemo._ins?.SetSinglePoint( true , ScreenPointTypeEnum.None );
        }
        private void OnDisable() {
            SimulateMouseController.ins?.RemoveOpenLocker( this );
            InfraredDemo._ins?.SetSinglePoint( false , ScreenPointTypeEnum.FullScreen );
        }
        private void RegisterEvent()
        {
            btn_restart.onClick.AddListener(OnBtnRestartClick);
            btn_back.onClick.AddListener(OnBtnBackClick);
        }

        private void OnBtnBackClick()
        {
            AudioMgr.ins.PlayBtn();
            SceneManager.LoadScene("Home");
        }

        private void OnBtnRestartClick()
        {
            AudioMgr.ins.PlayBtn();
            // Restart steps run in this order: camera reset, HP from the configured "wallHp"
            // value, score back to 0, each enemy reset, every pool recycled, then the level and UI
            // restarted.
            Singleton<GameMananger>.GetInstance().ResetMainCamera();
            Singleton<GameMananger>.GetInstance().AddHp((int)Singleton<GameModule>.GetInstance().GetData("wallHp"));
            Singleton<GameMananger>.GetInstance().SetScore(0);
            // Walking the list from the end keeps the loop valid if ResetEnemy removes the enemy
            // from enemyList.
            for (int i = Singleton<EnemyManager>.GetInstance().enemyList.Count - 1; i >= 0; i--)
            {
                Singleton<EnemyManager>.GetInstance().enemyList[i].ResetEnemy();
            }
            Singleton<EnemyPool>.GetInstance().RecycleAll();
            Singleton<BalloonPool>.GetInstance().RecycleAll();
            Singleton<FlotagePool>.GetInstance().RecycleAll();
            Singleton<ProcessManager>.GetInstance().RestartLevel();
            Singleton<UIManager>.GetInstance().Restart();
        }

        public void ShowGameOverPanelByPK( bool isWin )
        {
            // Button and title texts are filled from StringModule at display time, so they follow
            // the current string table.
            text_restart.text = Singleton<StringModule>.GetInstance().GetData("restart");
            text_back.text = Singleton<StringModule>.GetInstance().GetData("back");

            text_currScoreTitle.text = Singleton<StringModule>.GetInstance().GetData("score");
            var scorePlayer1 = Singleton<GameMananger>.GetInstance().TotalScore;
            var scorePlayer2 = Singleton<GameMananger>.GetInstance().TotalScore_2P;

            text_currScorePlayer1.text = Singleton<GameMananger>.GetInstance().TotalScore.ToString();
            text_currScorePlayer2.text = Singleton<GameMananger>.GetInstance().TotalScore_2P.ToString();
           
            // The labels depend only on comparing the two totals: scores of 120 and 80 give player
            // 1 victory and player 2 defeat, while equal scores give both a draw.
            if( scorePlayer1 > scorePlayer2 )
            {
                text_ResultPlayer1.text = Singleton<StringModule>.GetInstance().GetData("victory");
                text_ResultPlayer2.text = Singleton<StringModule>.GetInstance().GetData("defeat");
            }
            else if( scorePlayer1 < scorePlayer2 )
            {
                text_ResultPlayer2.text = Singleton<StringModule>.GetInstance().GetData("victory");
                text_ResultPlayer1.text = Singleton<StringModule>.GetInstance().GetData("defeat");
            }
            else
            {
                text_ResultPlayer1.text = Singleton<StringModule>.GetInstance().GetData("draw");
                text_ResultPlayer2.text = Singleton<StringModule>.GetInstance().GetData("draw");
            }
        }
    }
}
