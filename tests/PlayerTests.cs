using UnityEngine;
using Xunit;

public class PlayerTests
{
    [Fact]
    public void GameShowsTimeAndScoreSavesTodaysPlayTimeAndGoesBack()
    {
        Play.Load("TrafficScene", viaMenu: true);
        var player = Play.Find<TrafficPlayer>();
        Play.Do("wait 3.5");
        Assert.Equal("00:03", player.mTimeText.text);
        Assert.Equal("0", player.mScoreText.text);
        Assert.Equal(3, DataManager.Instance.LoadGame().playData[player.playKey].playTime);
        Assert.Equal("circle_bkg", AudioManager.Instance.musicSource.clip.name);

        Play.Do("click back");
        Play.Do("wait 0.1");
        Assert.Equal("GameMenu", Engine.activeScene);
        Assert.Equal("main_bkg", AudioManager.Instance.musicSource.clip.name);
    }

    [Fact]
    public void TouchReachesTheBallGameWhoseUpdateHidesTheBase()
    {
        Play.Load("BallScene");
        Application.isMobilePlatform = true;
        Play.Do("wait 0.1");
        var game = PGameManager.Instance;
        var paddle = game.topPaddle.GetComponent<PaddleController>(); // no ball yet: the top paddle has the keys

        Play.Do("tap 1900 540");
        Assert.Equal(new Vector2(1900, 540), game.touchPos);
        Play.Do("wait 1");
        Assert.True(paddle.transform.position.x > 3f);
        var bounds = paddle.GetComponent<SpriteRenderer>().bounds;
        Assert.InRange(bounds.center.x + bounds.size.x / 2, 8.8f, 8.9f); // the widened paddle stays on screen
        Assert.True(game.IsUnset(paddle.touchPos)); // reached: the touch is cleared
    }
}
