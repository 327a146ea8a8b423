/*
 * Confirmation dialog for signing out: Yes clears the stored login token, closes the UserPlayer
 * session, loads the Login scene and removes any Apple sign-in key; No only hides the dialog
 * through SettingsView.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ValsaNia
{
    public class ModalConfirmSignOut : MonoBehaviour
    {
        public void OnCLick_Yes()
        {
            AudioMgr.ins.PlayBtn();

            PlayerPrefs.DeleteKey("LoginToken");
            UserPlayer.ins?.Close(); // 退出登录聊天会话 要在这之前执行 不然无法发送聊天体
            // LoadScene finishes on a later frame, so the Apple key cleanup below still runs in
            // this call.
            SceneManager.LoadScene("Login");

            // ✅ 删除苹果登录的密钥
            if (AppleLoginHelper.ins.HasAppleKey())
            {
                AppleLoginHelper.ins.DeleteAppleKey();
            }
        }

        public void OnCLick_No()
        {
            AudioMgr.ins.PlayBtn();
            GetComponentInParent<SettingsView>().ShowModalConfirmSignOut(false);
        }
    }
}
