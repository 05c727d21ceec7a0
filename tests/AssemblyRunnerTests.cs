using UnityEngine;
using Xunit;

public class AssemblyRunnerTests
{
    [Fact]
    public void SpaceScoresOnlyWhileTheBugShows()
    {
        Play.Load("AssemblyScene");
        var game = Play.Find<AssemblyManager>();
        Play.Do("key Space");
        Assert.Equal("0", game.mScoreText.text);

        Assert.True(Play.Until(() => game.bugObject.activeSelf, 130));
        Play.Do("key Space");
        Assert.Equal("1", game.mScoreText.text);
        Assert.False(game.bugObject.activeSelf);
        Assert.StartsWith("circle_bug_", game.bugObject.GetComponent<SpriteRenderer>().sprite.name);
        Play.Do("wait 0.2"); // still in range: a showing scores once
        Play.Do("key Space");
        Assert.Equal("1", game.mScoreText.text);

        Assert.True(Play.Until(() => game.bugObject.activeSelf, 125)); // the next showing
        Play.Do("key Space");
        Assert.Equal("2", game.mScoreText.text);
    }

    [Fact]
    public void SpaceDuringABlinkScores()
    {
        Play.Load("JingXiScene");
        var player = Play.Find<DrawLineBetweenPoints>();
        var runner = player.playGameObject.transform;
        Play.Do("wait 0.5");
        Vector3 before = runner.position;
        Play.Do("key Space");
        Assert.Equal(0, player.score);

        Assert.True(Play.Until(() => player.monsterObj.activeSelf, 6));
        Assert.NotEqual(before, runner.position);
        Play.Do("key Space");
        Assert.Equal(1, player.score);
        Assert.False(player.monsterObj.activeSelf);
    }

    [Fact]
    public void BottomButtonsRecolourTheRunner()
    {
        Play.Load("JingXiScene");
        Play.Do("wait 0.1");
        var runner = Play.Find<DrawLineBetweenPoints>().playGameObject.GetComponent<SpriteRenderer>();
        Play.Do("click JingXiPlayer 1");
        Assert.Equal(Play.Hex("#2c00ff"), runner.color);
        Play.Do("click JingXiPlayer 2");
        Assert.Equal(Play.Hex("#ff0053"), runner.color);
    }
}
