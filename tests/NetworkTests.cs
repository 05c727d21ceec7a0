using System.Text;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using Xunit;

public class NetworkTests : IDisposable
{
    readonly List<WebApplication> servers = new();
    readonly string uploads = Directory.CreateTempSubdirectory("uploads").FullName;

    /// <summary>The stand-in activation server on this machine, with its latest version.</summary>
    string Server(int latest)
    {
        var app = ActivationServer.Program.Create(new[] { "--urls", "http://127.0.0.1:0", $"--LatestVersion={latest}", $"--UploadDir={uploads}" });
        app.StartAsync().Wait();
        servers.Add(app);
        return app.Urls.First();
    }

    public void Dispose()
    {
        foreach (var s in servers) s.StopAsync().Wait();
    }

    static string ConfigKey() => JsonUtility.FromJson<GameConfig>(File.ReadAllText(Path.Combine(Application.persistentDataPath, "game_config.json"))).key;

    [Fact]
    public void SavedKeyIsRefusedAndClearedAndActivationIsRefused()
    {
        string url = Server(1000);
        Play.Load("GameMenu", before: dir => File.WriteAllText(Path.Combine(dir, "game_config.json"), "{\"key\":\"SAVED-KEY\"}"));
        NetWorkManager.baseUrl = url;
        Play.Do("wait 0.2");
        Assert.Equal("", ConfigKey());

        var failures = new List<string>();
        NetWorkManager.Instance.OnNetException += failures.Add;
        NetWorkManager.Instance.ActiveRequest("CARD-1234", "13800000000");
        Play.Do("wait 0.2");
        Assert.Equal(new[] { "卡密无效" }, failures);
        Assert.Equal("", ConfigKey());
        Assert.Contains("[net]", File.ReadAllText(CrashLogger.Instance.LogPath));
    }

    [Fact]
    public void NoSavedKeyFailsActivationAndKeepsChecking()
    {
        Play.Load("GameMenu");
        var failures = new List<string>();
        NetWorkManager.Instance.OnActiveFailed += failures.Add;
        Play.Do("wait 16");
        Assert.Equal(new[] { "激活文件读取错误" }, failures.Distinct());
        Assert.True(failures.Count >= 2);
    }

    [Fact]
    public void UpdateDialogOnlyForANewerVersionAndIgnoreStopsIt()
    {
        string older = Server(1000), newer = Server(1001);
        Play.Load("GameMenu", before: _ => NetWorkManager.baseUrl = older);
        NetWorkManager.baseUrl = older;
        Play.Do("wait 0.5");
        Assert.Null(Play.Obj("UpdateDialog"));

        string data = Application.persistentDataPath;
        Engine.Reset();
        Application.persistentDataPath = data;
        NetWorkManager.baseUrl = newer;
        Engine.LoadScene("GameMenu");
        Play.Do("wait 0.5");
        Assert.Equal("发现新版本 1001", Play.Obj("UpdateDialog").GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
        Play.Do("click ignore");
        Assert.Equal("1001", DataManager.Instance.LoadGame().ignoreVersion);

        Engine.Reset();
        Engine.LoadScene("GameMenu");
        Play.Do("wait 0.5");
        Assert.Null(Play.Obj("UpdateDialog"));
    }

    [Fact]
    public void UploadedFileLandsInTheServersFolder()
    {
        string url = Server(1000);
        Play.Load("GameMenu");
        NetWorkManager.baseUrl = url;
        string file = Path.Combine(Application.persistentDataPath, "report.log");
        File.WriteAllText(file, "log line");
        NetWorkManager.Instance.UploadFile(file);
        Play.Do("wait 0.1");
        Assert.Equal("log line", File.ReadAllText(Path.Combine(uploads, "report.log")));
    }

    [Fact]
    public void ProtocolErrorReachesTheCallbackWithItsBody()
    {
        string url = Server(1000);
        Play.Load("GridScene");
        (bool ok, string body)? result = null;
        HttpRequestTool.Instance.Post(url + "/api/card-key/logReport", "{}", null, (ok, body) => result = (ok, body));
        Play.Do("wait 0.1");
        Assert.False(result.Value.ok);
        Assert.Contains("没有文件", result.Value.body);
    }

    [Fact]
    public void NativePluginRoundTrip()
    {
        Play.Load("NativePluginScene");
        Play.Do("wait 0.1");
        Assert.Contains("解密后: Hello Unity Native!", Play.Logs);
        Assert.NotEqual(Play.Logs[0], Play.Logs[1]);
        Assert.Equal(NativePluginTest.BytesToHexCustom(Encoding.UTF8.GetBytes("Hello Unity Native!"), true), Play.Logs[1]);
    }
}
