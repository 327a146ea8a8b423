using UnityEngine;
using UnityEngine.UI;
using ValsaNiaLib.lebo;

/// <summary>
/// Screen-casting panel: when the casting device asks for a password, ShowInputPWD opens the input
/// and the confirm button passes the text to ScreenProjection.
/// </summary>
public class ScreenProjectionView : MonoBehaviour
{
    public static ScreenProjectionView ins;

    [SerializeField] GameObject boxInputPWD;
    [SerializeField] InputField inputPWD;

    void Awake()
    {
        ins = this;
    }

    void OnDestroy()
    {
        if (ins == this) ins = null;
    }

    public void ShowInputPWD()
    {
        inputPWD.text = "";
        boxInputPWD.SetActive(true);
    }

    public void OnClick_ConfirmPWD()
    {
        boxInputPWD.SetActive(false);
        ScreenProjection.ins?.setPassword(inputPWD.text);
    }
}
