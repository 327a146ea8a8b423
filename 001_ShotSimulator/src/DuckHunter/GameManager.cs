using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using VelnoVel;

namespace DuckHunter
{
    /// <summary>
    /// Drives the duck scene, one level per scene load. A shot at the start duck starts the level;
    /// then DucksPerLevel ducks fly one at a time, each built from a DuckConfig that grows faster
    /// with the level and each with shootChance shots. A hit scores 100 per duck type; the score, the
    /// best score, the shots and the ducks go to GameUI. With DucksToPass hits the next level loads
    /// and starts at once; otherwise the level stays over until reset or back. The score is uploaded
    /// when the level ends or the player leaves.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        enum State
        {
            Ready,
            Starting,
            Playing,
            Over
        }

        const int DucksPerLevel = 10;
        const int DucksToPass = 6;
        const int DuckTypeCount = 3;
        const string BestScoreKey = "DuckHunter";

        public static GameManager Instance;

        /// <summary>
        /// The level a newly loaded scene plays; the level slider and the debug panel set it.
        /// </summary>
        public static int DefaultLevel = 1;

        /// <summary>
        /// Set when a passed level loads the next one, which then starts without the start duck.
        /// </summary>
        static bool _startImmediately;

        public int level;
        public UserGameAnalyse1 userGameAnalyse1;

        [SerializeField]
        RectTransform duckBox;

        State _state = State.Ready;
        Duck _duck;
        int _duckCount;
        int _hitCount;
        int _shootChance;
        int _score;
        int _bestScore;
        int _uploadScore;

        void Awake()
        {
            Instance = this;
            level = DefaultLevel;
            userGameAnalyse1 = UserGameAnalyse1.CreateWhenGameStartAndReturn(13);
            if (LoginMgr.myUserInfo.timeLimitGameScores.ContainsKey(BestScoreKey))
            {
                _bestScore = (int)LoginMgr.myUserInfo.timeLimitGameScores[BestScoreKey];
            }
        }

        void Start()
        {
            GameUI.Instance.RenderLevel(level);
            GameUI.Instance.RenderHitScore(0, _bestScore);
            if (_startImmediately)
            {
                _startImmediately = false;
                _state = State.Starting;
                GameUI.Instance.HandleGameStart(StartLevel, true);
            }
        }

        void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        public void OnModuleRotationUpdate(Quaternion rotation)
        {
            if (CrossHair.Instance)
            {
                CrossHair.Instance.UpdatePositionByModuleRotation(rotation);
            }
        }

        /// <summary>
        /// A shot lands where the crosshair is. Before the level it can only hit the start duck;
        /// during it each shot of the flying duck's shootChance is spent, and the duck flies off
        /// when the last one misses.
        /// </summary>
        public void OnModuleShooting(float speed, bool bAddCount)
        {
            CrossHair.Instance.Shoot();
            Vector2 screenPosition = CrossHair.Instance.transform.position;
            GameUI.Instance.AddArrowOnScreen(screenPosition);
            if (bAddCount)
            {
                userGameAnalyse1.changeShootingCount(1);
            }

            if (_state == State.Ready)
            {
                if (GameUI.Instance.CheckHitDuckForGameStart(screenPosition))
                {
                    _state = State.Starting;
                    AudioManager.Instance.PlayGameStart();
                    GameUI.Instance.HandleGameStart(StartLevel, false);
                }
                return;
            }

            if (_state != State.Playing || _duck == null || _duck.dead || _shootChance <= 0)
            {
                return;
            }
            _shootChance--;
            GameUI.Instance.RenderArrowCount(_shootChance);
            bool onDuck = RectTransformUtility.RectangleContainsScreenPoint(_duck.transform as RectTransform, screenPosition);
            if (!(onDuck && _duck.Hit()) && _shootChance == 0)
            {
                _duck.NotifyFlyAway();
            }
        }

        public void onUploadScore()
        {
            // Zeroed once sent, so the level end and the back button never send it twice.
            if (_uploadScore > 0)
            {
                Debug.Log("野鸭上传的积分为：" + _uploadScore);
                Singleton<RankComp>.Instance.uploadSinglePlayerGameRes(_uploadScore);
                _uploadScore = 0;
            }
        }

        void StartLevel()
        {
            _state = State.Playing;
            SpawnDuck();
        }

        void SpawnDuck()
        {
            GameObject go = Instantiate(Resources.Load<GameObject>("DuckHunter/Prefabs/Duck"), duckBox);
            _duck = go.GetComponent<Duck>();
            _duck.config = new DuckConfig
            {
                type = Random.Range(1, DuckTypeCount + 1),
                positionX = Random.Range(0.2f, 0.8f) * duckBox.rect.width,
                flyAngle = Random.Range(30f, 150f),
                flySpeed = 100f + 20f * (level - 1),
            };
            _duck.onHitDead += OnDuckHit;
            _duck.onFallDonwEnd += OnDuckFallen;
            _duck.onStartFlyAway += OnDuckFlyAway;
            _duck.onExit += OnDuckExit;
            _duckCount++;
            _shootChance = _duck.config.shootChance;
            GameUI.Instance.RenderArrowCount(_shootChance);
        }

        void OnDuckHit(Duck duck)
        {
            int score = 100 * duck.config.type;
            _score += score;
            _uploadScore += score;
            _bestScore = Mathf.Max(_bestScore, _score);
            _hitCount++;
            GameUI.Instance.ShowTextHitScore(score, duck.transform.position);
            GameUI.Instance.RenderHitScore(_score, _bestScore);
            GameUI.Instance.RenderHitDuckCount(duck.config.type);
        }

        /// <summary>
        /// The dog shows the fallen duck in its hand.
        /// </summary>
        void OnDuckFallen(Duck duck)
        {
            duck.PlayDeadForDogHand(1);
            AudioManager.Instance.PlayDogHappy(duck.gameObject);
        }

        void OnDuckFlyAway()
        {
            AudioManager.Instance.PlayDogTaunt(null);
            GameUI.Instance.RenderHitDuckCount(0);
        }

        void OnDuckExit(Duck duck)
        {
            StartCoroutine(NextDuck(duck));
        }

        /// <summary>
        /// A second after a duck leaves (or lands in the dog's hand) the next one comes, or the
        /// level ends.
        /// </summary>
        IEnumerator NextDuck(Duck duck)
        {
            yield return new WaitForSeconds(1f);
            if (duck)
            {
                Destroy(duck.gameObject);
            }
            if (_duckCount < DucksPerLevel)
            {
                SpawnDuck();
            }
            else
            {
                EndLevel();
            }
        }

        void EndLevel()
        {
            _state = State.Over;
            bool passed = _hitCount >= DucksToPass;
            if (_hitCount == DucksPerLevel)
            {
                AudioManager.Instance.PlayFullScore();
                GameUI.Instance.RenderHitDuckCount(-1);
            }
            else if (passed)
            {
                AudioManager.Instance.PlayGamePass();
            }
            else
            {
                AudioManager.Instance.PlayGameOver();
            }

            LoginMgr.myUserInfo.timeLimitGameScores[BestScoreKey] = _bestScore;
            LoginMgr.myUserInfo.Save();
            onUploadScore();

            if (passed)
            {
                DefaultLevel = level + 1;
                _startImmediately = true;
                StartCoroutine(LoadNextLevel());
            }
        }

        IEnumerator LoadNextLevel()
        {
            yield return new WaitForSeconds(3f);
            SceneManager.LoadScene("DuckHunter");
        }
    }
}
