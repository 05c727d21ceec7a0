/*
 * Reads and writes GameData as JSON in persistentDataPath. There is no cache, so each LoadGame
 * reads the file again, and callers load, change and save the whole object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class GamePlayData
{
    // 秒
    public int playTime;
}

[Serializable]
public class GameData
{
    // 日期 -> 当天数据
    public Dictionary<string, GamePlayData> playData = new Dictionary<string, GamePlayData>();
    public string ignoreVersion = "";
}

/// <summary>
/// 常驻的存档管理，存档是 persistentDataPath 下的 JSON 文件
/// </summary>
public class DataManager : KeptSingleton<DataManager>
{
    private string SavePath => Path.Combine(Application.persistentDataPath, "game_data.json");

    public GameData LoadGame()
    {
        // A missing file, or JSON that holds null, yields a fresh GameData.
        GameData data = File.Exists(SavePath) ? JsonConvert.DeserializeObject<GameData>(File.ReadAllText(SavePath)) : null;
        data ??= new GameData();
        // Fields that are absent or null in the JSON are reset, so callers can use playData and
        // ignoreVersion without null checks.
        data.playData ??= new Dictionary<string, GamePlayData>();
        data.ignoreVersion ??= "";
        return data;
    }

    public void SaveGame(GameData data)
    {
        File.WriteAllText(SavePath, JsonConvert.SerializeObject(data));
    }
}
