using UnityEngine;
using Xunit;

public class FusionTests
{
    // The arrow for each symbol index, as each player maps them.
    [Theory]
    [InlineData("FruitScene", "LeftArrow RightArrow UpArrow DownArrow")]
    [InlineData("TrafficScene", "LeftArrow RightArrow DownArrow UpArrow")]
    [InlineData("WordScene", "LeftArrow RightArrow UpArrow DownArrow")]
    public void ArrowOfEitherSymbolScoresAndAWrongOneFails(string scene, string keys)
    {
        Play.Load(scene, viaMenu: true);
        Play.Do("wait 0.1");
        var player = Play.Find<RootPlayer>();
        var targets = player.GetComponentsInChildren<RongHeItem>().Where(i => i.topLayer.sprite != i.bottomLayer.sprite).ToList();
        Assert.Single(targets);
        int top = Play.Field<int>(player, "topIndex"), bottom = Play.Field<int>(player, "bottomIndex");
        string[] key = keys.Split(' ');

        Play.Do("key " + key[Enumerable.Range(0, 4).First(i => i != top && i != bottom)]);
        Assert.Equal(0, player.bo);
        Assert.Equal("failed", AudioManager.Instance.effectSource.lastOneShot.name);

        Play.Do("key " + key[bottom]);
        Assert.Equal(1, player.bo);
        Assert.Equal("1", player.mScoreText.text);
        Assert.Single(player.GetComponentsInChildren<RongHeItem>(), i => i.topLayer.sprite != i.bottomLayer.sprite);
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
