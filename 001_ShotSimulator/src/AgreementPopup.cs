using System;
using UnityEngine;

/// <summary>
/// Asks the player to accept the app's agreements before registering; disagreeing runs onDisagree.
/// </summary>
public class AgreementPopup : MonoBehaviour
{
    public Action onDisagree;

    public void OnClick_Agree()
    {
        AudioMgr.ins.PlayBtn();
        gameObject.SetActive(false);
    }

    public void OnClick_Disagree()
    {
        AudioMgr.ins.PlayBtn();
        gameObject.SetActive(false);
        onDisagree?.Invoke();
    }
}
