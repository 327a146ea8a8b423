/*
 * Each time the panel is enabled, it requests the privacy policy text from the gate server, at a
 * path chosen by the current language, and shows it after a leading newline. If the request fails,
 * the text already in contentText stays as it was.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class BoxPrivacyPolicy : MonoBehaviour
{
    [SerializeField] private Text contentText;

    void OnEnable()
    {
        StartCoroutine(GetPrivacyAgreement());
    }

    // 获取 privacy-policy HTML（按当前语言选择 app/cn 或 app/en 目录）
    private IEnumerator GetPrivacyAgreement()
    {
        string url = CommonConfig.gateServerURL + "/app" + GetLanguageDir() + "/privacy-policy";
        using (UnityWebRequest request = UnityWebRequest.Get(url))
        {
            yield return request.SendWebRequest();
            if (request.result == UnityWebRequest.Result.Success)
            {
                contentText.text = "\n" + request.downloadHandler.text;
            }
        }
    }

    private string GetLanguageDir()
    {
        // Only Chinese maps to "/cn"; English and Japanese both use "/en".
        return TextAutoLanguage2.GetLanguage() == LanguageEnum.Chinese ? "/cn" : "/en";
    }
}
