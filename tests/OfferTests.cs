/*
 * Checks the remote-config special offer. ShowThird stores that 3 reward videos unlock the offer,
 * loads the park keeping that pref, and calls ShowOffer three times, expecting the popup only on
 * the third. Each test then reads what the popup offers and how videos or a purchase pay out.
 */
using UnityEngine;
using Xunit;

public class OfferTests
{
    static RemoteConfig_SpecialOffer Offer => RemoteConfig_SpecialOffer.Instance;
    static GameObject Popup => UIHandler.Instance.POPUP_RcSpecialOffer;

    /// <summary>The third call, with the draw that offers a boat.</summary>
    static void ShowThird()
    {
        PlayerPrefs.SetInt("RemoteConfig_RewardVideosForOffer", 3);
        Park.Load(prefs: true);
        Offer.ShowOffer();
        Offer.ShowOffer();
        Assert.False(Popup.activeSelf);
        int seed = 0;
        // Tries seeds 1, 2, ... until the first Random.Range(0, 5) draw gives 1, then reseeds with
        // that seed so ShowOffer's first draw repeats it.
        do Random.InitState(++seed); while (Random.Range(0, 5) != 1);
        Random.InitState(seed);
        Offer.ShowOffer();
    }

    [Fact]
    public void ThirdCallOffersALockedBoatThatEnoughVideosUnlock()
    {
        PlayerPrefs.DeleteAll();
        // Only boat 0 is owned, so boat 1's sprite is expected on the offer.
        PlayerPrefs.SetInt("BoatUnlocked_0", 1);
        ShowThird();

        Assert.True(Popup.activeSelf);
        Assert.Same(SkinsHandler.Instance.Skins[1].SkinSprite, Offer.OfferImage.sprite);
        Assert.Equal("2,99", Offer.IapPrice.text);
        Assert.True(Offer.BtnRewardVideos.activeSelf);
        Assert.False(Offer.CoinPackage.activeSelf);
        Assert.Equal(new Vector2(180, 0), Offer.BtnBuyWithIap.GetComponent<RectTransform>().anchoredPosition);

        Offer.WatchRewardVideo();
        // With 3 videos needed, one watched sets the slider to 1/3 and leaves 2 to go.
        Assert.Equal(1 / 3f, Offer.RvSlider.value, 4);
        Assert.Equal("Watch 2 videos\nto unlock!", Offer.RewardVideosTitle.text);
        Assert.True(Offer.RewardVideoInnerStars[0].activeSelf && !Offer.RewardVideoInnerStars[1].activeSelf);
        Offer.WatchRewardVideo();
        Assert.Equal(0, PlayerPrefs.GetInt("BoatUnlocked_1"));
        Offer.WatchRewardVideo();
        Offer.WatchRewardVideo();

        Assert.Equal(1, PlayerPrefs.GetInt("BoatUnlocked_1"));
        Assert.Equal("Unlocked!", Offer.RewardVideosTitle.text);
        // The popup is expected to close on its own between 95 and 105 frames after the unlock.
        PlayerLoop.RunFrame(95);
        Assert.True(Popup.activeSelf);
        PlayerLoop.RunFrame(10);
        Assert.False(Popup.activeSelf);
    }

    [Fact]
    public void WithEverySkinUnlockedTheCoinPackageIsOfferedAtTheNonSpenderPrice()
    {
        PlayerPrefs.DeleteAll();
        for (int i = 0; i < 2; i++)
            foreach (string kind in new[] { "Boat", "RaceBoat", "Character" })
                PlayerPrefs.SetInt(kind + "Unlocked_" + i, 1);
        ShowThird();

        Assert.True(Offer.CoinPackage.activeSelf);
        Assert.Equal("4,99", Offer.IapPrice.text);
        Assert.Equal(CG_IAP_Shop.IAP_Items.iap_item_nospenderoffer1, Offer.IAP_ID);
        Assert.False(Offer.BtnRewardVideos.activeSelf);
    }

    [Fact]
    public void APurchaseGrantsOnlyWhenTheStoreSaysPaid()
    {
        PlayerPrefs.DeleteAll();
        ShowThird();
        // Park.Load reset AnswerPaid to false, so this purchase is answered unpaid and must grant
        // nothing.
        Offer.BuyIAP();
        PlayerLoop.RunFrame(110);
        Assert.Equal(0, PlayerPrefs.GetInt("BoatUnlocked_0"));
        Assert.True(Popup.activeSelf);

        Services.Store.AnswerPaid = true;
        Offer.BuyIAP();
        Assert.Equal(1, PlayerPrefs.GetInt("BoatUnlocked_0"));
        PlayerLoop.RunFrame(110);
        Assert.False(Popup.activeSelf);
    }
}
