using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Covers Home while the saved login is checked with the server (UserPlayer), and tells when
/// retrying has failed.
/// </summary>
public class AuthLoginMask : MonoBehaviour
{
    public static AuthLoginMask ins;

    [SerializeField] private Text text;
    [SerializeField] private GameObject btnRetry;

    void Awake()
    {
        ins = this;
        SetVisiable(false);
    }

    void OnDestroy()
    {
        if (ins == this)
        {
            ins = null;
        }
    }

    public void SetVisiable(bool visiable)
    {
        if (visiable)
        {
            text.text = TextAutoLanguage2.GetTextByCNKey("登录中");
            btnRetry.SetActive(false);
        }
        gameObject.SetActive(visiable);
    }

    public bool IsVisiable()
    {
        return gameObject.activeSelf;
    }

    public void SetText(string value)
    {
        text.text = value;
    }

    /// <summary>
    /// Shows which retry of the login is running.
    /// </summary>
    public void SetRetryCount(int count)
    {
        text.text = TextAutoLanguage2.GetTextByCNKey("登录中") + " (" + count + ")";
    }

    /// <summary>
    /// The automatic retries are used up: the player may try again.
    /// </summary>
    public void SetAutoRetryFail()
    {
        text.text = TextAutoLanguage2.GetTextByCNKey("登录失败，请检查网络");
        btnRetry.SetActive(true);
    }

    public void OnClick_Retry()
    {
        AudioMgr.ins.PlayBtn();
        SetVisiable(true);
        if (UserPlayer.ins == null)
        {
            UserPlayer.LoginByToken();
        }
        else
        {
            UserPlayer.ins.GetUserInfo();
        }
    }
}
