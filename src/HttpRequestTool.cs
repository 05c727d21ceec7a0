/*
 * Runs HTTP requests as coroutines on a lazily created singleton. Each outcome goes to a callback
 * as a success flag plus the response text. Get, Post, Put and Delete all go through SendRequest,
 * which starts SendRequestCoroutine, and a body is sent only for POST and PUT. The serializable
 * classes below shape request payloads and parse replies; Data carries the update notice that
 * GameMenuManager handles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

public class HttpRequestTool : MonoBehaviour
{
    private static HttpRequestTool _instance;

    /// <summary>
    /// Created on first access and kept across scene loads, so the coroutines it starts are not cut
    /// off by a scene change.
    /// </summary>
    public static HttpRequestTool Instance
    {
        get
        {
            if (_instance == null)
            {
                var go = new GameObject("HttpRequestTool");
                _instance = go.AddComponent<HttpRequestTool>();
                DontDestroyOnLoad(go);
            }

            return _instance;
        }
    }

    /// <summary>
    /// 发送 HTTP 请求
    /// </summary>
    /// <param name="url">接口地址</param>
    /// <param name="method">HTTP 方法，如 GET、POST、PUT、DELETE</param>
    /// <param name="body">请求体（仅 POST、PUT 有效）</param>
    /// <param name="headers">自定义请求头，如 token 等</param>
    /// <param name="callback">回调 success, response</param>
    public void SendRequest(string url, string method, string body, Dictionary<string, string> headers,
        Action<bool, string> callback, string contentType = "application/json")
    {
        StartCoroutine(SendRequestCoroutine(url, method, body, headers, callback, contentType));
    }

    private IEnumerator SendRequestCoroutine(string url, string method, string body, Dictionary<string, string> headers,
        Action<bool, string> callback, string contentType)
    {
        // The using block disposes the request only after the callback has run, so the response
        // text is read while it is still valid.
        using (UnityWebRequest request = new UnityWebRequest(url, method))
        {
            request.downloadHandler = new DownloadHandlerBuffer();

            // A body passed with GET or DELETE, or an empty one, is dropped and no upload handler
            // is set.
            if (!string.IsNullOrEmpty(body))
            {
                if (method == "POST" || method == "PUT")
                {
                    // The string is sent as UTF-8 bytes, and the content type defaults to
                    // application/json.
                    byte[] bodyRaw = Encoding.UTF8.GetBytes(body);
                    request.uploadHandler = new UploadHandlerRaw(bodyRaw);
                    request.uploadHandler.contentType = contentType ;
                }
            }

            // 添加自定义请求头
            if (headers != null)
            {
                // Each pair is set on the request; a null dictionary sends only the default
                // headers.
                foreach (var pair in headers)
                {
                    request.SetRequestHeader(pair.Key, pair.Value);
                }
            }

            // The coroutine resumes on a later frame once the request has finished.
            yield return request.SendWebRequest();

            // On a connection or protocol error the callback still receives the body text, such as
            // a server error message, together with false; every other result is reported as true.
            if (request.result == UnityWebRequest.Result.ConnectionError ||
                request.result == UnityWebRequest.Result.ProtocolError)
            {
                Debug.Log($"HTTP请求失败: {request.error}\nURL: {url}\nResponse: {request.downloadHandler.text}");
                callback?.Invoke(false, request.downloadHandler.text);
            }
            else
            {
                callback?.Invoke(true, request.downloadHandler.text);
            }
        }
    }

    /// <summary>
    /// 封装：发送 GET 请求
    /// </summary>
    public void Get(string url, Dictionary<string, string> headers, Action<bool, string> callback)
    {
        SendRequest(url, "GET", null, headers, callback);
    }

    /// <summary>
    /// 封装：发送 POST 请求
    /// </summary>
    public void Post(string url, string jsonBody, Dictionary<string, string> headers, Action<bool, string> callback)
    {
        SendRequest(url, "POST", jsonBody, headers, callback);
    }

    /// <summary>
    /// 封装：发送 PUT 请求
    /// </summary>
    public void Put(string url, string jsonBody, Dictionary<string, string> headers, Action<bool, string> callback)
    {
        SendRequest(url, "PUT", jsonBody, headers, callback);
    }

    /// <summary>
    /// 封装：发送 DELETE 请求
    /// </summary>
    public void Delete(string url, Dictionary<string, string> headers, Action<bool, string> callback)
    {
        SendRequest(url, "DELETE", null, headers, callback);
    }
}

[Serializable]
public class UpdateData
{
    public string code;

    public UpdateData(string code)
    {
        this.code = code;
    }
}

[Serializable]
public class GameConfig
{
    public string key;
}

[Serializable]
public class ActiveKey
{
    public string key;
    public string deviceFinger;

    public ActiveKey(string key, string deviceFinger)
    {
        this.key = key;
        this.deviceFinger = deviceFinger;
    }
}

[Serializable]
public class JsonData
{
    public string phone;

    public JsonData(string phone)
    {
        this.phone = phone;
    }
}

[Serializable]
public class KeyData
{
    public string cardKey;
    public string json;
    public string deviceFinger;

    public KeyData(string cardKey, string json, string deviceFinger)
    {
        this.cardKey = cardKey;
        this.json = json;
        this.deviceFinger = deviceFinger;
    }
}

[Serializable]
public class Root
{
    /// <summary>
    /// Reply envelope whose data field holds a Data payload.
    /// </summary>
    public int code;
    public string message;
    public Data data;
}

[Serializable] // 别忘了加上这一行，确保 Unity 的 JsonUtility 能解析这个结构
public class Data
{
    /// <summary>
    /// Compared as text with the saved ignoreVersion in GameMenuManager.HandleUpdate.
    /// </summary>
    public int code;
    public string message;
    public string value;
    /// <summary>
    /// Read by GameMenuManager.HandleUpdate: 0 lets a matching ignoreVersion suppress the update
    /// dialog, and any other value shows the dialog regardless.
    /// </summary>
    public int forceUpdate;
    public string url;
    public int resultCode;
}
