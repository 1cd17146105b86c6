/*
 * Checks the gift screen from the start menu: collecting adds gemsReward to the starting 50 gems,
 * with one "hit" in the gift's Animator history per five gems, then closes the screen, starts an
 * eight-hour countdown and counts the gift; the video option doubles both the gems and the hits.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class GiftTests : GameTest
{
    static int Hits { get { return UI.giftScene.GetComponent<GiftScene>().gift.GetComponent<Animator>().history.FindAll(t => t == "hit").Count; } }

    [Fact]
    public void DueGiftHitsOnceEveryFiveGemsThenCountsDownEightHours()
    {
        Program.Start();
        Run("wait 1", "click ButtonGift");
        Assert.True(UI.giftScene.activeSelf);
        Assert.True(UI.panelGift.activeSelf);

        Run("click ButtonCollectGift", "wait 3");
        Assert.Equal(GlobalManager.gemsReward / 5, Hits);
        Assert.Contains("GemsText: " + (50 + GlobalManager.gemsReward), ScreenText);
        Assert.False(UI.giftScene.activeSelf);
        // 07:59:5 matches any time from 07:59:50 to 07:59:59, so a few seconds of the wait may
        // pass.
        Assert.Contains("GiftTime: 07:59:5", ScreenText);
        Assert.Equal(1, ObscuredPrefs.GetInt("giftsCount"));
    }

    [Fact]
    public void DoubleGiftByVideoGivesTwiceTheAmount()
    {
        Program.Start();
        Run("wait 1", "click ButtonGift", "click ButtonGift2x", "wait 3");
        Assert.Equal(2 * GlobalManager.gemsReward / 5, Hits);
        Assert.Contains("GemsText: " + (50 + 2 * GlobalManager.gemsReward), ScreenText);
    }
}
