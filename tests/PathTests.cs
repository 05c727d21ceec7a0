using UnityEngine;
using Xunit;

public class PathTests
{
    static LCell Cell(int r, int c)
    {
        var cell = new GameObject("c", typeof(LCell)).GetComponent<LCell>();
        cell.row = r;
        cell.col = c;
        return cell;
    }

    static List<LCell> Path(params (int, int)[] cells) => cells.Select(p => Cell(p.Item1, p.Item2)).ToList();

    [Fact]
    public void ValidatorAcceptsStraightAndOneTurnOnly()
    {
        Engine.Reset();
        Assert.True(LPathValidator.IsStraightOrOneTurn(Path((0, 0), (0, 1), (0, 2))));
        Assert.True(LPathValidator.IsStraightOrOneTurn(Path((0, 0), (0, 1), (1, 1), (2, 1))));
        Assert.False(LPathValidator.IsStraightOrOneTurn(Path((0, 0), (0, 1), (1, 1), (1, 2))));
        Assert.False(LPathValidator.IsStraightOrOneTurn(Path((0, 0), (1, 1))));
        Assert.False(LPathValidator.IsStraightOrOneTurn(Path((0, 0), (0, 2))));
        Assert.False(LPathValidator.IsStraightOrOneTurn(Path((0, 0))));
        Assert.False(LPathValidator.IsStraightOrOneTurn(null));
    }

    /// <summary>A board whose bugs lie at least two rows and one column apart.</summary>
    static (LGridGameManager, LCell[,], LCell, LCell) Board()
    {
        Play.Load("LinkScene", viaMenu: true);
        Play.Do("wait 0.1");
        var game = Play.Find<LGridGameManager>();
        var grid = Play.Field<LCell[,]>(game, "grid");
        LCell start, end;
        do
        {
            game.Restart();
            start = Play.Field<LCell>(game, "startMonster");
            end = Play.Field<LCell>(game, "endMonster");
        } while (Math.Abs(start.row - end.row) < 2 || start.col == end.col);
        return (game, grid, start, end);
    }

    static IEnumerable<int> Steps(int from, int to) =>
        from < to ? Enumerable.Range(from + 1, to - from) : Enumerable.Range(to, from - to).Reverse();

    static void Enter(LCell cell) => Engine.Enter(cell.gameObject);

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void OneTurnPathScoresWithTheLineFollowingIt(bool fromEndBug)
    {
        var (game, grid, start, end) = Board();
        if (fromEndBug) (start, end) = (end, start);
        var line = Play.Field<LineRenderer>(game, "activePathLine");
        Play.Do("click " + start.name);
        Assert.Equal(1, line.positionCount);
        var path = Steps(start.col, end.col).Select(c => grid[start.row, c]).Concat(Steps(start.row, end.row).Select(r => grid[r, end.col])).ToList();
        foreach (var cell in path.Take(path.Count - 1))
        {
            Enter(cell);
            Assert.Equal(cell.transform.position, line.GetPosition(line.positionCount - 1));
        }
        Assert.Equal(path.Count, line.positionCount);
        Enter(end);
        Play.Do("wait 0.6");
        Assert.Equal(1, game.score);
        Assert.Equal(0, line.positionCount);
        Assert.Equal(2, grid.Cast<LCell>().Count(c => c.HasMonster));
    }

    [Fact]
    public void TwoTurnPathFailsAndIsCleared()
    {
        var (game, grid, start, end) = Board();
        var line = Play.Field<LineRenderer>(game, "activePathLine");
        int dr = Math.Sign(end.row - start.row);
        Play.Do("click " + start.name);
        var path = new[] { grid[start.row + dr, start.col] }
            .Concat(Steps(start.col, end.col).Select(c => grid[start.row + dr, c]))
            .Concat(Steps(start.row + dr, end.row).Select(r => grid[r, end.col])).ToList();
        foreach (var cell in path) Enter(cell);
        Play.Do("wait 0.6");
        Assert.Equal(0, game.score);
        Assert.Equal(0, line.positionCount);
        Assert.All(path, c => Assert.False(c.bkg.activeSelf));
        Assert.Equal("failed", AudioManager.Instance.effectSource.lastOneShot.name);
    }

    [Fact]
    public void NoPathFromAPlainCellAndNoScoreBackAtItsOwnStart()
    {
        var (game, grid, start, end) = Board();
        var line = Play.Field<LineRenderer>(game, "activePathLine");
        var next = grid[start.row + Math.Sign(end.row - start.row), start.col];
        Play.Do("click " + next.name);
        Enter(start);
        Assert.Equal(0, line.positionCount);

        Play.Do("click " + start.name);
        Enter(next);
        Enter(start);
        Play.Do("wait 0.6");
        Assert.Equal(0, game.score);
        Assert.Equal(2, line.positionCount);
        Assert.Same(start, Play.Field<LCell>(game, "startMonster"));
    }

    [Fact]
    public void GridCellClickTogglesGreen()
    {
        Play.Load("GridScene");
        Play.Do("wait 0.1");
        var cell = Play.Obj("Cell_3_4").GetComponent<SpriteRenderer>();
        Play.Do("click Cell_3_4");
        Assert.Equal(Color.green, cell.color);
        Play.Do("click Cell_3_4");
        Assert.Equal(Color.clear, cell.color);
    }

    [Fact]
    public void SpaceMovesTheRingToTheNextCandidateSizedFromIt()
    {
        Play.Load("SelectionScene");
        var ring = Play.Obj("ring");
        var circle = ring.GetComponent<SmoothCircle>();
        Play.Do("key Space");
        Assert.Equal("candidate_0", ring.transform.parent.gameObject.name);
        Play.Do("key Space");
        Assert.Equal("candidate_1", ring.transform.parent.gameObject.name);
        // sprite 60 px at scale 2: extents 0.6, divided by the scale 2, plus 15% and half the 0.8 line
        Assert.Equal(0.3f * 1.15f + 0.4f, circle.radius, 4);
        var line = ring.GetComponent<LineRenderer>();
        Assert.True(line.loop);
        Assert.Equal(circle.radius, line.GetPosition(0).x, 4);
        Assert.Equal(ring.transform.parent.position, ring.transform.position);
        Play.Do("key Space");
        Assert.Equal("candidate_2", ring.transform.parent.gameObject.name);
        Play.Do("key Space");
        Assert.Equal("candidate_0", ring.transform.parent.gameObject.name);
    }
}
