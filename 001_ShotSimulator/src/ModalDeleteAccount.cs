/*
 * Confirms account deletion. The modal text is formatted with the nickname, and Yes closes the
 * modal and opens a jigsaw check. Completing the check optionally re-authenticates with Apple
 * before a coroutine asks for the account to be deleted. The coroutine shows progress and the
 * result on an "AccountDeleting" overlay, then either signs out to the Login scene or hides the
 * overlay.
 */
using System.Collections;
using System.Collections.Generic;
using VelnoVel;
using VelnoVel.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ModalDeleteAccount : MonoBehaviour
{
    [SerializeField] private GameObject content;
    [SerializeField] private GameObject prefabValidateJigsaw;
    
    private void Awake()
    {
        // The localized text takes the nickname as its first format argument.
        TextAutoLanguage2 tal = content.GetComponent<TextAutoLanguage2>();
        tal.textFormatArgs = new object[]{LoginMgr.myUserInfo.nickname};
        tal.ApplyToText();
    }

    public void OnCLick_Yes()
    {
        AudioMgr.ins.PlayBtn();
        GetComponentInParent<PersonalView>().ShowModalDeleteAccount(false);
        DeleteAccount();
    }

    public void OnCLick_No()
    {
        AudioMgr.ins.PlayBtn();
        GetComponentInParent<PersonalView>().ShowModalDeleteAccount(false);
    }

    private void DeleteAccount()
    {
        ValidateJigsawView o = Instantiate(prefabValidateJigsaw).GetComponent<ValidateJigsawView>();
        CanvasUtils.PlusSortOrder(GetComponentInParent<Canvas>().gameObject, o.gameObject, 1);
        o.SetTextLabel(TextAutoLanguage2.GetTextByKey("ValidateJigsawView_label"));
        o.SetTextTip(TextAutoLanguage2.GetTextByKey("ValidateJigsawView_tip"));
        o.SetTextOK(TextAutoLanguage2.GetTextByKey("ValidateJigsawView_ok"));
        o.onComplete += () =>
        {
            // With a stored Apple key, deletion waits for Apple sign-in; on cancel or failure the
            // deletion is abandoned without a message.
            if (AppleLoginHelper.ins.HasAppleKey())
            {
                AppleLoginHelper.ins.SignInWithAppleButtonPressedDelete(() =>
                {
                    // Started on the parent PersonalView so the coroutine does not depend on this
                    // modal staying active.
                    GetComponentInParent<PersonalView>().StartCoroutine(RunDeleteAccount());
                }, () =>
                {
                    // 用户取消或失败
                });
            }
            else
            {
                GetComponentInParent<PersonalView>().StartCoroutine(RunDeleteAccount());
            }
        };
    }

    private IEnumerator RunDeleteAccount()
    {
        var tf = transform.parent.Find("AccountDeleting");
        Text textUI = tf.GetComponentInChildren<Text>();
        TextAutoLanguage2 tal2 = tf.GetComponentInChildren<TextAutoLanguage2>();
        Color textColor = Color.white;
        tal2.SetTextKey("me_delete-account-c4");
        textUI.color = textColor;
        tf.gameObject.SetActive(true);

        string textKey = null;
        bool deleteSuccess = false;
        
        Singleton<UserComp>.Instance.deleteAccount((success)=>
        {
            deleteSuccess = success;
            if (success)
            {
                textKey = "me_delete-account-c5";
                textColor = Color.green;
            }
            else
            {
                textKey = "me_delete-account-c6";
                textColor = Color.red;
            }
        });
        // Polls every two real-time seconds until the callback sets textKey. The result can
        // therefore appear up to two seconds late, and a callback that never fires keeps the
        // overlay up.
        while (textKey==null)
        {
            yield return new WaitForSecondsRealtime(2);
        }
        tal2.SetTextKey(textKey);
        textUI.color = textColor;
        yield return new WaitForSecondsRealtime(2);
        if (deleteSuccess)
        {
            // Removes the stored login token and closes UserPlayer before loading the Login scene.
            PlayerPrefs.DeleteKey("LoginToken");
            UserPlayer.ins?.Close();
            SceneManager.LoadScene("Login");
        }
        else
        {
            tf.gameObject.SetActive(false);
        }
        
    }
}
