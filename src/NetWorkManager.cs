/*
 * A single persistent MonoBehaviour that manages card-key activation for the game and talks to one
 * server whose address is held in baseUrl. At startup it reads the saved key from a JSON config
 * file and posts it with this device's id for a status check. It repeats that check every 10 to 15
 * seconds and also asks the server whether a newer version exists. The server's replies are passed
 * to subscribers through the OnActiveSuccess, OnActiveFailed, OnNetException and OnUpdate events,
 * and the saved key is written or cleared to match. Start sets configFilePath, so the config
 * methods depend on Start having run first.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;
using StringBuilder = System.Text.StringBuilder;
using FormUrlEncodedContent = System.Net.Http.FormUrlEncodedContent;
using JetBrains.Annotations;
[DefaultExecutionOrder(100)] // 数值越大越晚执行
public class NetWorkManager : MonoBehaviour
{
    // -------------------- 单例（常驻、防重复） --------------------

    [CanBeNull] public static NetWorkManager Instance { get; private set; }

    /// <summary>
    /// Every endpoint URL is built from this prefix, so changing it redirects uploads, activation,
    /// status checks and version checks together.
    /// </summary>
    public static string baseUrl = "http://activation.example";


    /// <summary>
    /// Returns at once. The upload runs as a coroutine owned by this component, so it stops if this
    /// object is destroyed or deactivated.
    /// </summary>
    public void UploadFile(string filePath)
    {
        string url = baseUrl + $"/api/card-key/logReport";
        StartCoroutine(UploadCoroutine(filePath, url));
    }

    private System.Collections.IEnumerator UploadCoroutine(string filePath, string uploadUrl)
    {
        // A missing file only logs an error. No request is sent and no event is raised.
        if (!File.Exists(filePath))
        {
            Debug.LogError("文件不存在：" + filePath);
            yield break;
        }

        byte[] fileData = File.ReadAllBytes(filePath);
        WWWForm form = new WWWForm();
        form.AddBinaryData("file", fileData, Path.GetFileName(filePath)); // 文件上传关键

        // The using block disposes the request after the result is logged. Result.Success excludes
        // both connection failures and HTTP error statuses.
        using (UnityWebRequest request = UnityWebRequest.Post(uploadUrl, form))
        {
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                Debug.Log("上传成功：" + request.downloadHandler.text);
            }
            else
            {
                Debug.LogError("上传失败：" + request.error);
            }
        }
    }
    /// <summary>
    /// A null config means the file is absent. An empty key, as saved after the server rejects a
    /// key, falls to the else branch. So once a key is rejected, later periodic checks report "not
    /// found" without contacting the server.
    /// </summary>
    public void CheckActiveStatus()
    {
        Debug.Log("CheckActiveStatus");
        if (!check)
            return;
        
        var config = LoadConfig();
        if (config == null)
        {
            OnActiveFailed?.Invoke("激活文件读取错误");
            return;
        }
        if (config != null && config.key != null && config.key.Length > 0)
        {
            CheckActiveStatus(config.key);
        }
        else
        {
            OnActiveFailed?.Invoke("未找到激活文件");
        }
    }


    /// <summary>
    /// The first instance claims Instance and survives scene loads. Any later copy destroys its own
    /// GameObject, so only one instance keeps the periodic checks running.
    /// </summary>
    private void Awake()
    {
        // 单例常驻 + 防重复生成
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
            return;
        }
        
    }

    /// <summary>
    /// OnActiveSuccess receives "00" after a new activation and "" after a passed status check.
    /// </summary>
    public event Action<string> OnActiveSuccess;
    public event Action<string> OnActiveFailed;
    public event Action<string> OnNetException;
    public event Action<Data> OnUpdate;
    /// <summary>
    /// When this flag is false, every method that contacts the server returns before sending
    /// anything.
    /// </summary>
    private bool check = true;
    /// <summary>
    /// This version code is sent by CheckUpdate. The server signals an available update by
    /// answering with resultCode 101.
    /// </summary>
    public static string code = "1000";
    private Coroutine randomTaskCoroutine;
    private void Start()
    {
        // This is the only place configFilePath is assigned, so SaveConfig and LoadConfig must not
        // run before Start.
        configFilePath =Application.persistentDataPath + "/game_config.json";
        Debug.Log($"路径: {configFilePath}");
        // The status check runs first. The looping coroutine's first repeat comes 10 to 15 seconds
        // later, and the version check is sent right after the loop starts.
        CheckActiveStatus();
        // 启动定时调用协程
        StartCoroutine(InvokeFunctionAtRandomIntervals());
        
        CheckUpdate();
    }

    /// <summary>
    /// Overwrites the whole file with pretty-printed JSON. It is used both to store a newly
    /// activated key and to blank it.
    /// </summary>
    public void SaveConfig(GameConfig config)
    {
        string json = JsonUtility.ToJson(config, true); // 转换为 JSON 字符串
        File.WriteAllText(configFilePath, json); // 写入文件
        Debug.Log("配置已保存: " + json + "\t" + configFilePath);
    }
    private string configFilePath;
    // 读取配置
    public GameConfig LoadConfig()
    {
        if (File.Exists(configFilePath))
        {
            string json = File.ReadAllText(configFilePath); // 读取文件
            GameConfig config = JsonUtility.FromJson<GameConfig>(json); // 解析 JSON
            Debug.Log("配置已加载: " + json);
            return config;
        }
        else
        {
            Debug.Log("配置文件不存在！");
            return null;
        }
    }

    public void ActiveRequest(string text, string phone)
    {
        if (!check)
            return;
        Dictionary<string, string> myDictionary = new Dictionary<string, string>()
        {
            { "Content-Type", "application/json" },
            { "Authorization", "token" }
        };
        
        // The phone number is serialized to its own JSON text and carried as a string inside
        // KeyData, next to the card key and the device id.
        JsonData jsonData = new JsonData(phone);
        KeyData keyData = new KeyData(text, JsonUtility.ToJson(jsonData), DeviceFingerprint.GetDeviceId());
        string json = JsonUtility.ToJson(keyData);
        Debug.Log(json);
        HttpRequestTool.Instance.Post(baseUrl + "/api/card-key/activate", json, myDictionary, (success, response) =>
        {
            if (success)
            {
                Debug.Log("POST请求成功: " + response);
                Root responses = JsonUtility.FromJson<Root>(response);
                // Example: {code:200, data:{code:100, value:"K"}} saves "K" as the key for later
                // status checks and raises OnActiveSuccess("00").
                if (responses != null && responses.code == 200 && responses.data.code == 100 && responses.data.value != null)
                {
                    GameConfig config = new GameConfig();
                    config.key = responses.data.value;
                    SaveConfig(config);
                    OnActiveSuccess?.Invoke("00");
                }
                else
                {
                    // Any other parsed reply raises the server's message and logs the raw
                    // response.
                    OnNetException?.Invoke(responses.data.message);
                    CrashLogger.Instance?.LogCustom("net", response);

                }
            }
            else
            {
                // A transport failure saves nothing, so an earlier stored key stays in place.
                OnNetException?.Invoke("网络异常");
                CrashLogger.Instance?.LogCustom("net", response);
            }
        });
        
        
    }

    public void CheckActiveStatus(string key)
    {
        if (!check)
            return;
        Dictionary<string, string> myDictionary = new Dictionary<string, string>()
        {
            { "Content-Type", "application/json" },
            { "Authorization", "token" }
        };
        
        // The stored key is paired with this device's id, so the server checks the key for this
        // device.
        ActiveKey keyData = new ActiveKey(key, DeviceFingerprint.GetDeviceId());
        string json = JsonUtility.ToJson(keyData, true);
        HttpRequestTool.Instance.Post(baseUrl + "/api/card-key/checkStatus", json, myDictionary, (success, response) =>
        {
            Debug.Log(response);
            if (success)
            {
                Root responses = JsonUtility.FromJson<Root>(response);
                // A passing status check expects inner code 1000, unlike the 100 that activation
                // expects.
                if (responses != null && responses.code == 200 && responses.data.code == 1000)
                {
                    OnActiveSuccess?.Invoke("");
                }
                else
                {
                    OnNetException?.Invoke(responses.data.message);
                    CrashLogger.Instance?.LogCustom("net", response);
                    // A rejected key is cleared by saving an empty one. The network-failure branch
                    // below keeps the key, so a later tick retries it.
                    GameConfig config = new GameConfig();
                    config.key = "";
                    SaveConfig(config);
                }
            }
            else
            {
                Debug.Log("----------------22");
                OnNetException?.Invoke("网络异常");
                CrashLogger.Instance?.LogCustom("net", response);
            }
        });
    }
    
    public void CheckUpdate()
    {
        if (!check)
            return;
        Dictionary<string, string> myDictionary = new Dictionary<string, string>()
        {
            { "Content-Type", "application/json" },
            { "Authorization", "token" }
        };
        
        UpdateData keyData = new UpdateData(code);
        string json = JsonUtility.ToJson(keyData, true);
        HttpRequestTool.Instance.Post(baseUrl + "/api/card-key/checkVersion", json, myDictionary, (success, response) =>
        {
            Debug.Log(response);
            if (success)
            {
                Root responses = JsonUtility.FromJson<Root>(response);
                // Only resultCode 101 raises OnUpdate with the reply data. Other replies and
                // failures are ignored.
                if (responses != null && responses.code == 200 && responses.data.resultCode == 101)
                {
                    OnUpdate?.Invoke(responses.data);
                    
                }
            }
        });
    }
    // 完成随机间隔调用的协程
    System.Collections.IEnumerator InvokeFunctionAtRandomIntervals()
    {
        // The loop runs until the coroutine is stopped with its owner. Each pass waits a random 10
        // to 15 seconds before the next status check.
        while (true)
        {
            // 生成随机间隔
            float randomInterval = UnityEngine.Random.Range(10f, 15f);

            // 等待随机间隔时间
            yield return new WaitForSeconds(randomInterval);

            // 调用指定的函数
            MyFunction();
        }
    }

    // 将调用的函数
    void MyFunction()
    {
        // Reruns the full check, which reloads the config from disk each time, so a key saved or
        // cleared since the last check takes effect.
        CheckActiveStatus();
    }
}
