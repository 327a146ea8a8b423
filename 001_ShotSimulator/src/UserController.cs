/*
 * Gate-server coroutines that attach a phone number or an email address to the logged-in account,
 * using the same post-and-callback pattern as LoginController. SavePhone supplies the saved
 * LoginToken to SavePhone2, which takes the token explicitly, while SaveEmail reads the token
 * itself. A failed or timed-out request yields the default -9999 result.
 */
using VelnoVel;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
public class UserController:Singleton<UserController>
{
    public IEnumerator SavePhone(string phone,long timestamp,string sign, Action<RequestResult> callback)
    {
        // SavePhone is not an iterator, so the token is read from PlayerPrefs as soon as SavePhone
        // is called. SaveEmail's body, token read included, runs only once its coroutine starts.
        return SavePhone2(PlayerPrefs.GetString("LoginToken"), phone, timestamp, sign, callback);
    }
    public IEnumerator SavePhone2(string token, string phone, long timestamp, string sign, Action<RequestResult> callback)
    {
        string url = CommonConfig.gateServerURL + "/gameUser/savePhone";
        WWWForm form = new WWWForm();
        form.AddField("token", token);
        form.AddField("phone", phone);
        // timestamp and sign come from the caller unchanged, and the timestamp is sent as a
        // decimal string.
        form.AddField("timestamp", timestamp.ToString());
        form.AddField("sign", sign);
        using (UnityWebRequest request = UnityWebRequest.Post(url, form))
        {
            yield return request.SendWebRequest();
            // A failed request calls back with the default -9999 result instead of parsing the body.
            RequestResult data = new RequestResult();
            if (request.result == UnityWebRequest.Result.Success)
            {
                data = JsonConvert.DeserializeObject<RequestResult>(request.downloadHandler.text);
            }
            callback?.Invoke(data);
        }
    }
    public IEnumerator SaveEmail(string email, long timestamp, string sign, Action<RequestResult> callback)
    {
        string url = CommonConfig.gateServerURL + "/gameUser/saveEmail";
        WWWForm form = new WWWForm();
        // An empty token is sent as is when no login token was saved.
        form.AddField("token", PlayerPrefs.GetString("LoginToken"));
        form.AddField("email", email);
        form.AddField("timestamp", timestamp.ToString());
        form.AddField("sign", sign);
        using (UnityWebRequest request = UnityWebRequest.Post(url, form))
        {
            yield return request.SendWebRequest();
            RequestResult data = new RequestResult();
            if (request.result == UnityWebRequest.Result.Success)
            {
                data = JsonConvert.DeserializeObject<RequestResult>(request.downloadHandler.text);
            }
            callback?.Invoke(data);
        }
    }
}
