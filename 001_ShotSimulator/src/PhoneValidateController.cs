/*
 * Phone verification against the gate server. SendPhoneValidateCode asks the server to send a code
 * to a phone number, and ValidatePhone posts the phone with the code the user entered. Both post a
 * WWWForm and pass one RequestResult to the callback, and both must be run as coroutines.
 */
using VelnoVel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Mail;
using System.Runtime.ExceptionServices;
using UnityEngine;
using UnityEngine.Networking;
 

public class PhoneValidateController : Singleton<PhoneValidateController>
{
    public IEnumerator SendPhoneValidateCode(string phone,Action<RequestResult> callback)
    {
        string url = CommonConfig.gateServerURL + "/phoneValidate/sendPhoneValidateCode";
        WWWForm form = new WWWForm();
        form.AddField("phone", phone);
        // language is 0 when the current UI language is Chinese and 1 for any other language.
        form.AddField("language", TextAutoLanguage2.GetLanguage() == LanguageEnum.Chinese ? 0 : 1);    
        using (UnityWebRequest request = UnityWebRequest.Post(url, form))
        {
            yield return request.SendWebRequest();
            // A failed request calls back with the default -9999 result instead of parsing the body.
            RequestResult data = new RequestResult();
            if (request.result == UnityWebRequest.Result.Success)
            {
                data = Newtonsoft.Json.JsonConvert.DeserializeObject<RequestResult>(request.downloadHandler.text);
            }
            callback?.Invoke(data);
        }
    }
    public IEnumerator ValidatePhone(string phone,string code, Action<RequestResult> callback)
    {
        string url = CommonConfig.gateServerURL + "/phoneValidate/validatePhone";
        WWWForm form = new WWWForm();
        // The form holds only the phone and the code, with no token or serverIndex.
        form.AddField("phone", phone);
        form.AddField("code", code);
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
