/*
 * Runs the level settings panel: arrow weight, shooting difficulty, four yes/no rows (crosshair,
 * fixed bow camera, train mode, bow and arrow) and a calibration time input. OnEnable reads each
 * value from UserSettings, falls back to the first option when a stored value is not listed, and
 * paints every row. Each click handler maps the sibling index of the clicked child to an option
 * value and repaints the row. Only when the value differs from the stored one does it play the
 * button sound and save. In the yes/no rows, index 0 means Yes (true) and index 1 means No
 * (false).
 */
using UnityEngine;
using UnityEngine.UI;

public class BoxLevel : MonoBehaviour
{
    /// <summary>
    /// Labels for the difficulty options, in the same order as ShootLevels.
    /// </summary>
    private readonly string[] ShootLevelStrs = new string[] {
        "Easy",
        "Normal",
        "Hard"
    };

    [SerializeField] private Transform boxLevelArrowWeightSelects;
    [SerializeField] private Transform boxLevelShootLevelSelects;
    [SerializeField] private Transform boxLevelCrossHairSelects;
    [SerializeField] private Transform boxLevelBowCameraFixed;
    [SerializeField] private Transform boxLevelTrainMode;
    [SerializeField] private Transform boxLevelBowAndArrow;

    [SerializeField] private Slider calibrationSlider;
    [SerializeField] private Text calibrationTimeText;
    [SerializeField] private InputField calibrationInput;

    /// <summary>
    /// Child i of boxLevelArrowWeightSelects shows ArrowWeights[i]. Lookup and highlighting compare
    /// floats exactly, so a stored weight must equal one of these values to count as listed.
    /// </summary>
    private static readonly float[] ArrowWeights = new float[] {
        20, 27, 30.5f
     };

    private static readonly int[] ShootLevels = new int[] {
        0,
        1,
        2
     };

    private readonly string[] buttonStrs = new string[]
    {
        "Yes",
        "No"
    };
    /// <summary>
    /// Shared by every yes/no row: 0 is Yes and maps to true, 1 is No and maps to false.
    /// </summary>
    private static readonly int[] buttons = new int[] {
        0,
        1
     };

    void OnEnable()
    {
        float actualArrowWeight = UserSettings.ins.actualArrowWeight;
        // A stored weight that is not listed, such as 25, falls back to 20 so that one option is
        // always highlighted.
        if (System.Array.IndexOf(ArrowWeights, actualArrowWeight) < 0)
        {
            actualArrowWeight = ArrowWeights[0];
        }
        RenderArrowWeight(actualArrowWeight);

        int shootLevel = UserSettings.ins.shootLevel;
        if (System.Array.IndexOf(ShootLevels, shootLevel) < 0)
        {
            shootLevel = ShootLevels[0];
        }
        RenderShootLevel(shootLevel);

        bool _openCrossHair = UserSettings.ins.openCrossHair;
        RenderButtos(_openCrossHair ? 0 : 1, boxLevelCrossHairSelects);

        // In the infrared app the whole bow-camera row is hidden through its parent, and
        // bowCameraFixed is not rendered.
        if (CommonConfig.bInfraredApp)
        {
            boxLevelBowCameraFixed.parent.gameObject.SetActive(false);
        }
        else
        {
            bool _bowCameraFixed = UserSettings.ins.bowCameraFixed;
            RenderButtos(_bowCameraFixed ? 0 : 1, boxLevelBowCameraFixed);
        }

        bool _trainMode = UserSettings.ins.trainMode;
        RenderButtos(_trainMode ? 0 : 1, boxLevelTrainMode);

        bool _openBowAndArrow = UserSettings.ins.openBowAndArrow;
        RenderButtos(_openBowAndArrow ? 0 : 1, boxLevelBowAndArrow);

        // 校准滑动条
        calibrationSlider.maxValue = 20;
        // The slider range matches the 3–20 bounds that the calibration input checks.
        calibrationSlider.minValue = 3;
        // Wires the calibration input and shows the stored time.
        InForCalibrationConvert();
    }

    public void OnClick_SelectArrowWeight(Transform target)
    {
        float actualArrowWeight = UserSettings.ins.actualArrowWeight;
        // The children must be in the same order as ArrowWeights, because the sibling index picks
        // the weight.
        int index = target.GetSiblingIndex();
        float value = ArrowWeights[index];
        RenderArrowWeight(value);

        // The comparison uses the value read before repainting, so picking the current option only
        // repaints.
        if (actualArrowWeight != value)
        {
            AudioMgr.ins.PlayBtn();
            UserSettings.ins.actualArrowWeight = value;
            UserSettings.ins.Save();
        }
    }

    public void OnClick_SelectShootLevel(Transform target)
    {
        int shootLevel = UserSettings.ins.shootLevel;
        int index = target.GetSiblingIndex();
        int value = ShootLevels[index];
        RenderShootLevel(value);

        if (shootLevel != value)
        {
            AudioMgr.ins.PlayBtn();
            UserSettings.ins.shootLevel = value;
            UserSettings.ins.Save();
        }
    }

    public void OnClick_CrossHairs(Transform target)
    {
        // Converts the stored bool to a button index so it can be compared with the clicked index.
        int value1 = UserSettings.ins.openCrossHair ? 0 : 1;
        int index = target.GetSiblingIndex();
        int value = buttons[index];
        RenderButtos(value, boxLevelCrossHairSelects);
        if (value1 != value)
        {
            AudioMgr.ins.PlayBtn();
            UserSettings.ins.openCrossHair = value == 0 ? true : false;
            UserSettings.ins.Save();
        }
    }

    public void OnClick_BowCameraFixed(Transform target)
    {
        int value1 = UserSettings.ins.bowCameraFixed ? 0 : 1;
        int index = target.GetSiblingIndex();
        int value = buttons[index];
        RenderButtos(value, boxLevelBowCameraFixed);
        if (value1 != value)
        {
            AudioMgr.ins.PlayBtn();
            UserSettings.ins.bowCameraFixed = value == 0 ? true : false;
            UserSettings.ins.Save();
        }
    }

    public void OnClick_TrainMode(Transform target)
    {
        int value1 = UserSettings.ins.trainMode ? 0 : 1;
        int index = target.GetSiblingIndex();
        int value = buttons[index];
        RenderButtos(value, boxLevelTrainMode);
        if (value1 != value)
        {
            AudioMgr.ins.PlayBtn();
            UserSettings.ins.trainMode = value == 0 ? true : false;
            UserSettings.ins.Save();
        }
    }

    public void OnClick_BowAndArrow(Transform target)
    {
        int value1 = UserSettings.ins.openBowAndArrow ? 0 : 1;
        int index = target.GetSiblingIndex();
        int value = buttons[index];
        RenderButtos(value, boxLevelBowAndArrow);
        if (value1 != value)
        {
            AudioMgr.ins.PlayBtn();
            UserSettings.ins.openBowAndArrow = value == 0 ? true : false;
            UserSettings.ins.Save();

            // Turning bow and arrow on resets a stored hideInfraredBowAndArrow value of 2 to 0.
            // Any other stored value, or turning the option off, leaves the key as it is.
            if (UserSettings.ins.openBowAndArrow && PlayerPrefs.HasKey("hideInfraredBowAndArrow")
                && PlayerPrefs.GetInt("hideInfraredBowAndArrow") == 2)
            {
                PlayerPrefs.SetInt("hideInfraredBowAndArrow", 0);
            }
        }
    }

    /// <summary>
    /// The selected option gets a black background with white text. The others get a transparent
    /// background with black text. Every child is relabelled on each call.
    /// </summary>
    private void RenderArrowWeight(float value)
    {
        for (int i = 0; i < ArrowWeights.Length; i++)
        {
            float w = ArrowWeights[i];
            Transform child = boxLevelArrowWeightSelects.GetChild(i);
            Text text = child.GetComponentInChildren<Text>();
            if (w == value)
            {
                child.GetComponent<Image>().color = Color.black;
                text.color = Color.white;
            }
            else
            {
                child.GetComponent<Image>().color = new Color(1, 1, 1, 0);
                text.color = Color.black;
            }
            // For example, 30.5 is labelled "30.5Grams".
            text.text = w.ToString() + "Grams";
        }
    }

    private void RenderShootLevel(int value)
    {
        for (int i = 0; i < ShootLevels.Length; i++)
        {
            int w = ShootLevels[i];
            Transform child = boxLevelShootLevelSelects.GetChild(i);
            Text text = child.GetComponentInChildren<Text>();
            if (w == value)
            {
                child.GetComponent<Image>().color = Color.black;
                text.color = Color.white;
            }
            else
            {
                child.GetComponent<Image>().color = new Color(1, 1, 1, 0);
                text.color = Color.black;
            }
            text.text = ShootLevelStrs[i];
        }
    }

    /// <summary>
    /// Used for all four yes/no rows. The target needs at least two children, ordered Yes then No.
    /// </summary>
    private void RenderButtos(int value, Transform target)
    {
        for (int i = 0; i < buttons.Length; i++)
        {
            int w = buttons[i];
            Transform child = target.GetChild(i);
            Text text = child.GetComponentInChildren<Text>();
            if (w == value)
            {
                child.GetComponent<Image>().color = Color.black;
                text.color = Color.white;
            }
            else
            {
                child.GetComponent<Image>().color = new Color(1, 1, 1, 0);
                text.color = Color.black;
            }
            text.text = buttonStrs[i];
        }
    }

    private void InForCalibrationConvert()
    {
        calibrationInput.onEndEdit.AddListener(delegate (string str)
        {
            calibrationInput.SetTextWithoutNotify("");
            // If parsing fails, parsed stays 0, which falls outside 3–20 and shows the tip.
            System.Double.TryParse(str, out double parsed);
            // An entry of "12.345" becomes 12.35, is stored with two decimals, and is displayed as
            // "12s".
            float v = (float)System.Math.Round(parsed, 2);
            if (v < 3 || v > 20)
            {
                PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByCNKey("输入值不在常规范围内"));
                return;
            }
            SetCalibrationTime(v);
            UserSettings.ins.calibrationTime = v;
            UserSettings.ins.Save();
        });

        // Shows the stored time right away, before any edit.
        SetCalibrationTime(UserSettings.ins.calibrationTime);
    }

    private void SetCalibrationTime(float v)
    {
        // Only whole seconds are shown; the stored value keeps its decimals.
        string str = v.ToString("#0");
        calibrationTimeText.text = str + "s";
    }
}
