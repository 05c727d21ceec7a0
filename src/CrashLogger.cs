/*
 * Appends one timestamped, tagged line per call to crash.log under persistentDataPath.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// 常驻的日志记录：每条带日期写入 persistentDataPath 下的 crash.log
/// </summary>
public class CrashLogger : KeptSingleton<CrashLogger>
{
    public string LogPath => Path.Combine(Application.persistentDataPath, "crash.log");

    public void LogCustom(string tag, string text)
    {
        // AppendAllText creates the file on its first write, and each call adds one line, for
        // example "[tag] text" after the time.
        File.AppendAllText(LogPath, $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] [{tag}] {text}{Environment.NewLine}");
    }
}
