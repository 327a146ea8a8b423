using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using VelnoVel;

/// <summary>
/// The email twin of PhoneValidateController: each call is a coroutine the caller starts.
/// </summary>
public class EmailValidateController : Singleton<EmailValidateController>
{
    /// <summary>
    /// Mails a code to email; language 0 writes the mail in Chinese, 1 in another language.
    /// </summary>
    public IEnumerator SendEmailValidateCode(string email, Action<RequestResult> callback)
    {
        string url = CommonConfig.gateServerURL + "/emailValidate/sendEmailValidateCode";
        WWWForm form = new WWWForm();
        form.AddField("email", email);
        form.AddField("language", TextAutoLanguage2.GetLanguage() == LanguageEnum.Chinese ? 0 : 1);
        yield return Post(url, form, callback);
    }

    /// <summary>
    /// Checks the mailed code; on success data holds {email, timestamp, sign} for the next request.
    /// </summary>
    public IEnumerator ValidateEmail(string email, string code, Action<RequestResult> callback)
    {
        string url = CommonConfig.gateServerURL + "/emailValidate/validateEmail";
        WWWForm form = new WWWForm();
        form.AddField("email", email);
        form.AddField("code", code);
        yield return Post(url, form, callback);
    }

    /// <summary>
    /// A failed request calls back with the default result, code -9999.
    /// </summary>
    private IEnumerator Post(string url, WWWForm form, Action<RequestResult> callback)
    {
        using (UnityWebRequest request = UnityWebRequest.Post(url, form))
        {
            yield return request.SendWebRequest();
            RequestResult data = new RequestResult();
            if (request.result == UnityWebRequest.Result.Success)
            {
                data = Newtonsoft.Json.JsonConvert.DeserializeObject<RequestResult>(request.downloadHandler.text);
            }
            callback?.Invoke(data);
        }
    }
}
