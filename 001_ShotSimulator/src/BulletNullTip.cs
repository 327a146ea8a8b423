/*
 * Shows exactly one of three tip objects to match the current language. Start applies the current
 * language once and then subscribes to the static OnLanguageChanged event. OnDestroy unsubscribes
 * so a destroyed object is no longer called.
 */
using UnityEngine;

public class BulletNullTip : MonoBehaviour
{
    public GameObject CNBulletTip;
    public GameObject ENBulletTIp;
    public GameObject JPBulletTIp;

    void Start() {
        // 初始化并添加事件监听器
        onChangeLanguage(TextAutoLanguage2.GetLanguage());
        TextAutoLanguage2.OnLanguageChanged += onChangeLanguage;
    }

    private void OnDestroy() {
        // 移除事件监听
        TextAutoLanguage2.OnLanguageChanged -= onChangeLanguage;
    }

    // 实际语言改变时触发
    public void onChangeLanguage(LanguageEnum languageEnum) {
        if (languageEnum == LanguageEnum.Chinese) {
            CNBulletTip.SetActive(true);
            ENBulletTIp.SetActive(false);
            JPBulletTIp.SetActive(false);
        }else if (languageEnum == LanguageEnum.Japan) {
            CNBulletTip.SetActive(false);
            ENBulletTIp.SetActive(false);
            JPBulletTIp.SetActive(true);
        }else {
            CNBulletTip.SetActive(false);
            ENBulletTIp.SetActive(true);
            JPBulletTIp.SetActive(false);
        }
    }
}
