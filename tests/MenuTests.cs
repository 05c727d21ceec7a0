using Newtonsoft.Json;
using script.utils;
using UnityEngine;
using Xunit;

public class MenuTests
{
    static float X(string name) => Play.Obj(name).GetComponent<RectTransform>().anchoredPosition.x;

    [Fact]
    public void TabMovesIndicatorAndPageAndIconOpensItsGameAndTheTabComesBack()
    {
        Play.Load("GameMenu");
        Play.Do("wait 0.5");
        Assert.Equal("反应训练", Play.Obj("tab2").GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
        Assert.Equal(7, Engine.ActiveObjects().Count(g => g.name == "GameIcon(Clone)"));

        Play.Do("click tab2");
        Play.Do("wait 1");
        Assert.Equal(X("tab2"), X("indicator"));
        Assert.Equal(-3840f, X("Content"));

        Play.Do("click GameIcon(Clone) 7");
        Assert.Equal("BallScene", Engine.activeScene);
        Assert.Equal(1, PlayerPrefs.GetInt(Constants.HUMAN_TYPE));
        Play.Do("wait 0.1");

        Play.Do("click back");
        Play.Do("wait 1");
        Assert.Equal("GameMenu", Engine.activeScene);
        Assert.Equal(-3840f, X("Content"));

        Play.Do("click tab0");
        for (int i = 0; i < 3; i++) Engine.Step(0.2f); // slow frames: no overshoot
        Assert.Equal(0f, X("Content"));
    }

    static void SavePlayTime(string folder, int seconds) =>
        File.WriteAllText(Path.Combine(folder, "game_data.json"), JsonConvert.SerializeObject(new GameData
        {
            playData = { [DateTime.Now.ToString("yyyy-MM-dd")] = new GamePlayData { playTime = seconds } },
        }));

    [Fact]
    public void TrainFinishDialogShowsOnlyPastThirtyMinutes()
    {
        Play.Load("GameMenu", before: dir => SavePlayTime(dir, 1800));
        Assert.Null(Play.Obj("TrainFinishDialog"));
        Play.Load("GameMenu", before: dir => SavePlayTime(dir, 1801));
        Assert.NotNull(Play.Obj("TrainFinishDialog"));
        Play.Do("click close");
        Assert.Null(Play.Obj("TrainFinishDialog"));
    }

    [Fact]
    public void IgnoredVersionIsSkippedUnlessForced()
    {
        Play.Load("GameMenu");
        var menu = Play.Find<GameMenuManager>();
        var data = DataManager.Instance.LoadGame();
        data.ignoreVersion = "1001";
        DataManager.Instance.SaveGame(data);

        Play.Call(menu, "HandleUpdate", new Data { code = 1001, forceUpdate = 0 });
        Assert.Null(Play.Obj("UpdateDialog"));
        Play.Call(menu, "HandleUpdate", new Data { code = 1001, forceUpdate = 1 });
        Assert.NotNull(Play.Obj("UpdateDialog"));
        Assert.Null(Play.Obj("ignore")); // a forced update can't be ignored
        Play.Call(menu, "HandleUpdate", new Data { code = 1002, forceUpdate = 0 });
        Assert.Equal(2, Engine.ActiveObjects().Count(g => g.name == "UpdateDialog"));
    }

    [Fact]
    public void MainMenuDispatchesByButtonName()
    {
        Play.Load("MainMenu");
        Play.Do("wait 0.1");
        Play.Do("click Traffic");
        Assert.Equal("TrafficScene", Engine.activeScene);

        Play.Load("MainMenu");
        Play.Do("wait 0.1");
        Play.Do("click HumanBlue");
        Assert.Equal("MainMenu", Engine.activeScene);
        Assert.Equal(Constants.GAME_BLUE, PlayerPrefs.GetInt(Constants.HUMAN_TYPE));
        Assert.Contains(Play.Logs, l => l.StartsWith("Scene 'HumanRun' couldn't be loaded"));

        Play.Do("click setting");
        Assert.NotNull(Play.Obj("SettingDialog"));
        Play.Do("click close");
        Assert.Null(Play.Obj("SettingDialog"));
        Play.Do("click quit");
        Assert.True(Engine.quitRequested);
    }
}
