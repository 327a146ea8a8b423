/*
 * A persistent debug panel: a button toggles the box, one slider sets the level the next game
 * starts from and another sets Time.timeScale, each echoing its value in a label.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DuckHunter
{
    public class DebugUI : MonoBehaviour
    {
        [SerializeField] private Button btnSwitch;
        [SerializeField] private GameObject debugBox;
        [SerializeField] private Text textA;
        [SerializeField] private Slider sliderA;
        [SerializeField] private Text textB;
        [SerializeField] private Slider sliderB;

        public static DebugUI Instance;

        private void Awake()
        {
            // A second copy is destroyed so only the first, kept across scene loads, stays as
            // Instance.
            if (Instance)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
            DontDestroyOnLoad(gameObject);
        }

        void Start()
        {
            debugBox.SetActive(false);
            
            btnSwitch.onClick.AddListener(() =>
            {
                debugBox.SetActive(!debugBox.activeSelf);
            });
            
            sliderA.onValueChanged.AddListener((v) =>
            {
                // Slider values are truncated, so 2.7 becomes level 2.
                int level = (int)v;
                GameManager.DefaultLevel = level;
                textA.text = $"下次从{level}关开始游戏";
            });
            sliderB.onValueChanged.AddListener((v) =>
            {
                int speed = (int)v;
                // The whole-number speed becomes the global time scale; a value of 0 stops scaled
                // time.
                Time.timeScale = speed;
                textB.text = $"游戏运行速度：{speed}";
            });
        }

        public void Debug9AxisCanNotMove()
        {
            Debug.Log("9轴动不了时打印");
            
            // Both keys fall back to an empty string when not stored.
            string AccIdentity = PlayerPrefs.GetString("AccIdentity0", "");
            Debug.Log("AccIdentity0:" + AccIdentity);

            string MagIdentity = PlayerPrefs.GetString("MagIdentity0", "");
            Debug.Log("MagIdentity0:" + MagIdentity);
        }
    }
}
