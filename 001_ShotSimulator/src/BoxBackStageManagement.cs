/*
 * Lets the user set two per-round limits, coins and seconds, each through an input field whose
 * label shows the accepted range "1-max" followed by a localized unit. Start fills both fields
 * from UserSettings and subscribes to the language-change event, and OnDestroy removes that
 * subscription. When editing ends, the text is parsed and rounded to two decimals. A value outside
 * the range shows a tip and leaves the field empty. A value in range is shown as a whole number,
 * truncated to int, stored in UserSettings and saved.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoxBackStageManagement : MonoBehaviour
{
    /// <summary>
    /// Upper bounds for the two fields; the lower bound of 1 is fixed in the listeners, so the coin
    /// label reads "1-10" plus the unit.
    /// </summary>
    private int CoinMaxLimit = 10;
    private int SecondsMaxLimit = 1200;

    [SerializeField] private Text inputCoinText;
    [SerializeField] private Text inputSecondsText;

    [SerializeField] private InputField inputCoin;
    [SerializeField] private InputField inputSeconds;

    void Start()
    {
        InitInputCoin();
        InitInputSeconds();

        // The event is static, so it is removed again in OnDestroy; otherwise it would keep
        // calling into this component after it is destroyed.
        TextAutoLanguage2.OnLanguageChanged += HandleLanguageChange;
    }

    void OnDestroy()
    {
        TextAutoLanguage2.OnLanguageChanged -= HandleLanguageChange;
    }

    /// <summary>
    /// The newLanguage argument is not read: GetTextByKey already answers in the current language,
    /// and both labels are rebuilt from it.
    /// </summary>
    private void HandleLanguageChange(LanguageEnum newLanguage)
    {
        inputCoinText.text = "1-" + CoinMaxLimit.ToString() + TextAutoLanguage2.GetTextByKey("Coin");
        inputSecondsText.text = "1-" + SecondsMaxLimit.ToString() + TextAutoLanguage2.GetTextByKey("Seconds");
    }

    private void InitInputCoin()
    {
        inputCoinText.text = "1-" + CoinMaxLimit.ToString() + TextAutoLanguage2.GetTextByKey("Coin");

        inputCoin.text = UserSettings.ins.PerRoundCoin.ToString() ?? "";
        inputCoin.onEndEdit.AddListener(delegate (string str)
        {
            // The field is emptied before validation, so a rejected entry leaves it blank; only an
            // accepted value is written back through SetCoin.
            inputCoin.SetTextWithoutNotify("");
            float v = (float)System.Math.Round(System.Double.Parse(str), 2);
            if (v < 1 || v > CoinMaxLimit)
            {
                PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByCNKey("输入值不在常规范围内"));
                return;
            }

            SetCoin(v);
            // The cast truncates, so an entry of 7.456 is rounded to 7.46, passes the check and is
            // saved as 7.
            UserSettings.ins.PerRoundCoin = (int)v;
            UserSettings.ins.Save();
        });
    }

    private void SetCoin(float v)
    {
        string str = v.ToString("#0");
        inputCoin.text = str;
    }

    private void InitInputSeconds()
    {
        inputSecondsText.text = "1-" + SecondsMaxLimit.ToString() + TextAutoLanguage2.GetTextByKey("Seconds");

        inputSeconds.text = UserSettings.ins.PerRoundSeconds.ToString() ?? "";
        inputSeconds.onEndEdit.AddListener(delegate (string str)
        {
            inputSeconds.SetTextWithoutNotify("");
            // Same flow as the coin field, but bounded by SecondsMaxLimit; an entry of 90.5 passes
            // and is saved as 90.
            float v = (float)System.Math.Round(System.Double.Parse(str), 2);
            if (v < 1 || v > SecondsMaxLimit)
            {
                PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByCNKey("输入值不在常规范围内"));
                return;
            }

            SetSeconds(v);
            UserSettings.ins.PerRoundSeconds = (int)v;
            UserSettings.ins.Save();
        });
    }

    private void SetSeconds(float v)
    {
        string str = v.ToString("#0");
        inputSeconds.text = str;
    }
}
