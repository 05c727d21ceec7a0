using script.utils;
using Xunit;

public class UtilsTests
{
    [Fact]
    public void UniqueGroupArrayRefusesImpossibleRequestsAndNeverRepeatsAGroup()
    {
        Assert.Null(Utils.GenerateUniqueGroupArray(10, 0, 3, 4));
        Assert.Null(Utils.GenerateUniqueGroupArray(20, 0, 1, 2)); // 10 groups, only 4 exist

        int[] a = Utils.GenerateUniqueGroupArray(120, 0, 3, 4);
        Assert.Equal(120, a.Length);
        Assert.All(a, v => Assert.InRange(v, 0, 3));
        var groups = Enumerable.Range(0, 30).Select(g => string.Join(",", a.Skip(g * 4).Take(4))).ToList();
        Assert.Equal(30, groups.Distinct().Count());
    }

    [Fact]
    public void TwoRandomNumbersDifferAndStayInRange()
    {
        for (int i = 0; i < 50; i++)
        {
            var (x, y) = Utils.GenerateTwoDifferentRandomNumbers(2);
            Assert.NotEqual(x, y);
            Assert.InRange(x, 0, 1);
            Assert.InRange(y, 0, 1);
        }
    }

    [Fact]
    public void SequencePairsDifferByLengthInIndexAndByMaxInType()
    {
        var items = Utils.GenerateSequence(4, 3);
        Assert.Equal(8, items.Count);
        Assert.Equal(Enumerable.Range(0, 8), items.Select(i => i.index).OrderBy(i => i));
        foreach (var low in items.Where(i => i.index < 4))
        {
            var high = items.Single(i => i.index == low.index + 4);
            Assert.Equal(low.type + 3, high.type);
            Assert.InRange(low.type, 0, 2);
        }
        Assert.Equal(3, items.Where(i => i.index < 4).Select(i => i.type).Distinct().Count());
    }
}
