using UnityEngine;
using Xunit;

public class FusionTests
{
    // The symbol shown for each index, and the arrow for it, as each player maps them.
    [Theory]
    [InlineData("FruitScene", "fruit_type_0 fruit_type_1 fruit_type_2 fruit_type_3", "LeftArrow RightArrow UpArrow DownArrow")]
    [InlineData("TrafficScene", "traffic_item_0 traffic_item_1 traffic_item_2 traffic_item_3", "LeftArrow RightArrow DownArrow UpArrow")]
    [InlineData("WordScene", "word_0 word_c word_d word_q", "LeftArrow RightArrow UpArrow DownArrow")]
    public void ArrowOfEitherSymbolScoresAndAWrongOneFails(string scene, string symbols, string keys)
    {
        Play.Load(scene, viaMenu: true);
        Play.Do("wait 0.1");
        var player = Play.Find<RootPlayer>();
        var arrow = symbols.Split(' ').Zip(keys.Split(' ')).ToDictionary(p => p.First, p => p.Second);
        var scored = new HashSet<string>();
        for (int round = 1; scored.Count < 4 && round < 200; round++)
        {
            var target = Assert.Single(player.GetComponentsInChildren<RongHeItem>(), i => i.topLayer.sprite != i.bottomLayer.sprite);
            var right = new[] { arrow[target.topLayer.sprite.name], arrow[target.bottomLayer.sprite.name] };
            foreach (var wrong in arrow.Values.Except(right))
            {
                Play.Do("key " + wrong);
                Assert.Equal(round - 1, player.score);
                Assert.Equal("failed", AudioManager.Instance.effectSource.lastOneShot.name);
            }
            var key = right.FirstOrDefault(k => !scored.Contains(k)) ?? right[0];
            Play.Do("key " + key);
            Assert.Equal(round, player.score);
            Assert.Equal(round.ToString(), player.mScoreText.text);
            scored.Add(key);
        }
        Assert.Equal(4, scored.Count);
    }

    [Fact]
    public void ItemShowsOneOrTwoSymbolsAndItsTopLayerDrifts()
    {
        Play.Load("FruitScene");
        Play.Do("wait 0.1");
        var item = Play.Find<FruitPlayer>().GetComponentInChildren<RongHeItem>();
        item.initData("fruit/fruit_type_1");
        Assert.Equal("fruit_type_1", item.topLayer.sprite.name);
        Assert.Equal("fruit_type_1", item.bottomLayer.sprite.name);
        item.initData("fruit/fruit_type_2", "fruit/fruit_type_3");
        Assert.Equal("fruit_type_2", item.topLayer.sprite.name);
        Assert.Equal("fruit_type_3", item.bottomLayer.sprite.name);

        Assert.Equal(-1.2f, item.boundary);
        float x = item.topLayer.transform.localPosition.x;
        Play.Do("wait 1");
        Assert.Equal(x - 0.1f, item.topLayer.transform.localPosition.x, 3);
        Assert.Equal(0f, item.bottomLayer.transform.localPosition.x);
    }
}
