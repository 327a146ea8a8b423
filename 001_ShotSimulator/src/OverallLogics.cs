using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// FruitMaster's scene flow round GamingManager (on the same object): the start panel, left by a
/// shot or its button; the crosshair button, which switches JCFruitMaster's onlyShow and is
/// outlined while the crosshair shows; and the game-over panel that OnGameEnd opens, from which a
/// shot or Restart plays again and Home goes through the result view. Leaving by the exit button
/// goes straight on to the result view.
/// </summary>
public class OverallLogics : MonoBehaviour
{
    [SerializeField]
    GameObject StartPanel;

    [SerializeField]
    Button Start_btn;

    [SerializeField]
    GameObject GameOverPanel;

    [SerializeField]
    TMPro.TextMeshProUGUI FinalScoreText;

    [SerializeField]
    Button Restart_btn;

    [SerializeField]
    Button Home_btn;

    [SerializeField]
    Button CrossHair_Btn;

    [SerializeField]
    Material outlight;

    private GamingManager _gamingManager;

    void Awake()
    {
        _gamingManager = GetComponent<GamingManager>();
        _gamingManager.OnGameEnd += OnGameEnd;
    }

    void Start()
    {
        StartPanel.SetActive(true);
        GameOverPanel.SetActive(false);
        Start_btn.onClick.AddListener(StartGame);
        Restart_btn.onClick.AddListener(StartGame);
        Home_btn.onClick.AddListener(_gamingManager.onShowResultView);

        if (CommonConfig.StandaloneModeOrPlatformB)
        {
            CrossHair_Btn.gameObject.SetActive(false);
        }
        else
        {
            CrossHair_Btn.onClick.AddListener(() =>
            {
                AudioMgr.ins.PlayBtn();
                bool onlyShow = !JCFruitMaster.ins.GetOnlyShow();
                JCFruitMaster.ins.SetOnlyShow(onlyShow);
                if (InfraredDemo._ins)
                {
                    InfraredDemo._ins.setCrosshairValue(onlyShow);
                }
                SetCrosshairOutLight();
            });
        }
    }

    void OnDestroy()
    {
        _gamingManager.OnGameEnd -= OnGameEnd;
    }

    public void StartGame()
    {
        StartPanel.SetActive(false);
        GameOverPanel.SetActive(false);
        _gamingManager.StartGame();
    }

    /// <summary>
    /// The crosshair button is outlined while the crosshair is shown, as in the other games.
    /// </summary>
    public void SetCrosshairOutLight()
    {
        CrossHair_Btn.GetComponentInChildren<Image>().material = JCFruitMaster.ins.GetOnlyShow() ? outlight : null;
    }

    void OnGameEnd(EndGameReason reason, int scores)
    {
        if (reason == EndGameReason.UserExit)
        {
            _gamingManager.onShowResultView();
            return;
        }
        FinalScoreText.text = "Scores : " + scores.ToString();
        GameOverPanel.SetActive(true);
    }
}
