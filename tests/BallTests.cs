using UnityEngine;
using Xunit;

public class BallTests
{
    static Rigidbody2D Ball()
    {
        Play.Do("wait 1.1");
        return Play.Obj("ball(Clone)").GetComponent<Rigidbody2D>();
    }

    [Fact]
    public void HitOnAPaddleScoresAndBouncesBack()
    {
        Play.Load("BallScene");
        var ball = Ball();
        ball.transform.position = new Vector3(0, -3f, 0);
        ball.velocity = new Vector2(0, -5f);
        Assert.True(Play.Until(() => PGameManager.Instance.score == 1, 1));
        Assert.True(ball.velocity.y > 0);
        Assert.Equal("1", PGameManager.Instance.mScoreText.text);
    }

    [Fact]
    public void MissedBallEndsTheRoundAndRestartBeginsANewOne()
    {
        Play.Load("BallScene");
        var ball = Ball();
        var first = PGameManager.Instance;
        ball.transform.position = new Vector3(0, -5.3f, 0);
        Play.Do("wait 0.1");
        Assert.False(ball.gameObject.activeSelf);
        Assert.NotNull(Play.Obj("FailedDialog"));

        Play.Do("click restart");
        Assert.Equal("BallScene", Engine.activeScene);
        Assert.NotSame(first, PGameManager.Instance);
        Assert.Null(Play.Obj("FailedDialog"));
        Assert.NotNull(Ball());
    }

    [Fact]
    public void ArrowsMoveOnlyThePaddleTheBallHeadsTo()
    {
        Play.Load("BallScene");
        var ball = Ball();
        var game = PGameManager.Instance;
        foreach (var (vy, mover, still) in new[] { (-5f, game.bottomPaddle, game.topPaddle), (5f, game.topPaddle, game.bottomPaddle) })
        {
            ball.transform.position = Vector3.zero;
            ball.velocity = new Vector2(0, vy);
            float x = mover.transform.position.x, y = still.transform.position.x;
            Play.Do("hold RightArrow 0.2");
            Assert.True(mover.transform.position.x > x);
            Assert.Equal(y, still.transform.position.x);
        }
        Play.Do("hold LeftArrow 5");
        Assert.Equal(-7.89f, game.topPaddle.transform.position.x, 2); // held within the screen
    }
}
