/*
 * Each time the panel is enabled, it requests the user agreement text from the gate server and
 * shows it after a leading newline. Chinese uses the plain path, and every other language adds an
 * English language parameter. If the request fails, the current text stays.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class BoxUserAgreement : MonoBehaviour
{
    [SerializeField] private Text contentText;

    void OnEnable()
    {
        StartCoroutine(GetUserAgreement());
    }

    // 获取用户协议
    private IEnumerator GetUserAgreement()
    {
        string url = CommonConfig.gateServerURL + "/app/getUserAgreement" + GetLanguageParam();
        using (UnityWebRequest request = UnityWebRequest.Get(url))
        {
            yield return request.SendWebRequest();
            if (request.result == UnityWebRequest.Result.Success)
            {
                contentText.text = "\n" + request.downloadHandler.text;
            }
        }
    }

    private string GetLanguageParam()
    {
        // English and Japanese both request the English text.
        return TextAutoLanguage2.GetLanguage() == LanguageEnum.Chinese ? "" : "?language=en";
    }
}
