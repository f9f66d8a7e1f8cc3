/*
 * Tests the reward-video, coin-pack and no-ads purchase flows against the fake Host, Scenes,
 * Store, Tracker and Interstitial helpers. Scenes9 builds level1's game-over objects by hand,
 * gives the autosave path, builds an expected autosave record and swaps in an unloaded video. Each
 * test opens a scene or launches the game, advances simulated time with Host.Run and checks
 * PlayerPrefs, button scale or active state, tracked analytics events and the autosave file.
 * Store.Paid decides whether a purchase call pays, so each test sets it before the purchases it
 * expects to grant.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Analytics;
using Billing;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Helpers: the level's game-over objects, the autosave and a video that did not load.
static class Scenes9
{
    /// <summary>
    /// Creates one object per type at the scene root, named after the type and carrying that
    /// component, then activates it; the tests call it for Start_Admob and My_GoogleAnalytics
    /// before the level exists.
    /// </summary>
    public static void Singletons(params Type[] types)
    {
        foreach (Type t in types)
            Scenes.Obj(t.Name, null, t).SetActive(true);
    }

    /// <summary>
    /// Returns an Image's rect transform scaled uniformly; the reward buttons are built at scale 0
    /// and the tests read localScale.x to tell whether the game-over code showed them.
    /// </summary>
    static RectTransform Rect(string name, Transform parent, float scale)
    {
        RectTransform rt = Scenes.Ui<Image>(name, parent).rectTransform;
        rt.localScale = Vector3.one * scale;
        return rt;
    }

    // level1's game controller, score panel and coin panel; the game has earned `coins`.
    public static SingleGameController_1 Level(int coins)
    {
        // Every reference below is wired before root.SetActive(true), so the components wake with
        // their fields already set.
        GameObject root = Scenes.Obj("level1");
        Transform canvas = Scenes.Obj("Canvas", root.transform).transform;
        SingleGameController_1 game = root.AddComponent<SingleGameController_1>();
        game.Canvas = canvas.gameObject;
        game.Skills_Canvas = Scenes.Obj("Skills_Canvas", root.transform);
        game.PausePanel = Scenes.Obj("PausePanel", root.transform);
        game.ScoreText = Scenes.Obj("ScoreText", root.transform);
        ScoreController score = Scenes.Obj("Score", root.transform, typeof(ScoreController), typeof(Leaderboard)).GetComponent<ScoreController>();
        score.leader_board = score.GetComponent<Leaderboard>();
        score.GameOverCanvas = Scenes.Obj("GameOverCanvas", root.transform);
        // Reflection gives every public Text field of ScoreController its own Text named after the
        // field, so none is left null; money_count_text, which the tests read, is one of them.
        foreach (FieldInfo f in typeof(ScoreController).GetFields().Where(f => f.FieldType == typeof(Text)))
            f.SetValue(score, Scenes.Ui<Text>(f.Name, canvas));
        score.share_button = Scenes.Obj("share", canvas);
        score.money = Rect("money", canvas, 1);
        score.rewarted_button = Rect("reward", canvas, 0);
        score.Rewarted_button_20_coins = Rect("reward_20", canvas, 0);
        GameInventoryPanel inventory = Scenes.Obj("Coins", root.transform, typeof(GameInventoryPanel)).GetComponent<GameInventoryPanel>();
        inventory.money_count_text = Scenes.Ui<Text>("coins", canvas);
        // The weapons object is created outside level1, at the scene root.
        inventory.player_weapons = Scenes.Obj("Weapons", null, typeof(PlayerWeapons)).GetComponent<PlayerWeapons>();
        root.SetActive(true);
        // The frame runs before the coins are added, so the earned coins land on the value the
        // panel holds after waking.
        Host.Frame();
        inventory.money_count += coins;
        return game;
    }

    public static string Autosave(string data_path)
    {
        return Path.Combine(data_path, "savedgames", "AutosavedTheSpearman");
    }

    /// <summary>
    /// Builds the bytes the autosave is expected to hold: the version byte, the marker's low byte,
    /// then the four bytes BitConverter gives for the float. Record(1, 'A', 20000f) is 6 bytes: 1,
    /// 65, then 20000f's bytes in the machine's byte order.
    /// </summary>
    public static byte[] Record(byte version, char marker, float total)
    {
        return new byte[] { version, (byte)marker }.Concat(BitConverter.GetBytes(total)).ToArray();
    }

    // The SDK could not load a video.
    public static void NoVideo()
    {
        // Reflection replaces the private reward_video field of Start_Admob.Instance with a
        // freshly constructed RewardedVideo, which the tests treat as a video that did not load.
        typeof(Start_Admob).GetField("reward_video", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Start_Admob.Instance, new RewardedVideo());
    }
}

public class PurchaseTests : GameTest
{
    [Fact]
    public void Reward_video_after_a_game_doubles_its_coins()
    {
        Host.OpenScene("level1");
        Scenes9.Singletons(typeof(Start_Admob), typeof(My_GoogleAnalytics));
        PlayerInventory.money_count = 100;
        SingleGameController_1 game = Scenes9.Level(35);
        game.PlayerDead();
        // The score panel is only checked after 2.2 simulated seconds; the reward after the video
        // is checked after a further 0.6.
        Host.Run(2.2f);
        ScoreController score = ScoreController.instance;
        Assert.Equal(135, PlayerPrefs.GetInt("money_count"));
        Assert.Equal(1f, score.rewarted_button.localScale.x, 3);
        Assert.Equal(0f, score.Rewarted_button_20_coins.localScale.x, 3);
        Assert.Contains("event Game/Score/level1/0", Tracker.Events);
        Assert.Contains("event Reward/Showed_Button/Double_Coins/1", Tracker.Events);

        score.ShowRewardVideo();
        Host.Run(0.6f);
        Assert.Equal(170, PlayerPrefs.GetInt("money_count"));
        Assert.Equal(70, PlayerPrefs.GetInt("total_money_earned"));
        Assert.Equal("70", score.money_count_text.text);
        // The button is hidden: no second reward for the same game.
        Assert.Equal(0f, score.rewarted_button.localScale.x, 3);
    }

    [Fact]
    public void Reward_video_gives_20_below_20_coins_and_the_menu_buttons_follow_the_video()
    {
        Host.OpenScene("level1");
        Scenes9.Singletons(typeof(Start_Admob), typeof(My_GoogleAnalytics));
        PlayerInventory.money_count = 100;
        Scenes9.Level(5).PlayerDead();
        Host.Run(2.2f);
        ScoreController score = ScoreController.instance;
        Assert.Equal(0f, score.rewarted_button.localScale.x, 3);
        Assert.Equal(1f, score.Rewarted_button_20_coins.localScale.x, 3);
        Assert.Contains("event Reward/Showed_Button/20_Coins/1", Tracker.Events);
        score.ShowRewardVideo();
        Host.Run(0.6f);
        Assert.Equal(125, PlayerPrefs.GetInt("money_count"));
        Assert.Equal(25, PlayerPrefs.GetInt("total_money_earned"));
        Assert.Equal("25", score.money_count_text.text);
        Assert.Equal(0f, score.Rewarted_button_20_coins.localScale.x, 3);

        // The main menu: a watched video gives the shop's 1000 coins.
        PlayerPrefs.SetInt("money_count", 50);
        Scenes.Launch(data_path);
        Host.Run(3.1f);
        Unity_PurchaseButtonController buttons = Unity_PurchaseButtonController.Instance;
        Assert.True(buttons.Button_RewardON.activeSelf);
        Assert.False(buttons.Button_RewardOFF.activeSelf);
        buttons.Buttton_ShowRewardVideo();
        Assert.Equal(1050, PlayerPrefs.GetInt("money_count"));
        Assert.Equal("1050", Scenes.shop.money_count_text.text);
        Assert.Contains("event Reward/Click/Show_Reward_Video/1", Tracker.Events);
        // After a successful video the on button stays active.
        Assert.True(buttons.Button_RewardON.activeSelf);

        // No video loaded: a press pays nothing, and the next menu shows the off button.
        Scenes9.NoVideo();
        buttons.Buttton_ShowRewardVideo();
        Assert.Equal(1050, PlayerInventory.money_count);
        // Reloading MainMenu creates a new controller, so the instance is read again before its
        // buttons are checked.
        SELNONO_ScenesLoader.Instance.Load_Scene("MainMenu", false);
        Host.Run(0.1f);
        buttons = Unity_PurchaseButtonController.Instance;
        Assert.False(buttons.Button_RewardON.activeSelf);
        Assert.True(buttons.Button_RewardOFF.activeSelf);
    }

    [Fact]
    public void Purchases_grant_nothing_unpaid_and_paid_coins_reach_the_cloud_and_no_ads_stops_ads()
    {
        PlayerPrefs.SetInt("money_count", 150);
        Scenes.Launch(data_path);
        Host.Run(3.1f);
        Unity_PurchaseButtonController buttons = Unity_PurchaseButtonController.Instance;
        GameObject no_ads = Scenes.shop.transform.Find("No_Ads").gameObject;
        Assert.True(buttons.Button_BuyADS.activeSelf);
        buttons.Buttton_Buy5000coins();
        buttons.Button_Buy_no_ADS();
        buttons.Click_Button_RestorePurchases();
        Assert.Equal(150, PlayerInventory.money_count);
        Assert.Equal(0f, PlayerPrefs.GetFloat("local_savedCoins"));
        Assert.Empty(File.ReadAllBytes(Scenes9.Autosave(data_path)));
        Assert.True(Unity_PurchaiseIAP.Instance.Status_Admob_Purchase);
        Assert.True(buttons.Button_BuyADS.activeSelf);

        Store.Paid = true;
        buttons.Buttton_Buy20000coins();
        Assert.Equal("20150", Scenes.shop.money_count_text.text);
        Assert.Equal(20150, PlayerPrefs.GetInt("money_count"));
        Assert.Equal(20000f, PlayerPrefs.GetFloat("local_savedCoins"));
        Assert.Equal(0f, PlayerPrefs.GetFloat("bufLocal_savedCoins"));
        Assert.Equal(Scenes9.Record(1, 'A', 20000f), File.ReadAllBytes(Scenes9.Autosave(data_path)));

        // No-ads sets status_noads to 1, clears Status_Admob_Purchase and hides both the buy
        // button and the shop's No_Ads object.
        buttons.Button_Buy_no_ADS();
        Assert.Equal(1, PlayerPrefs.GetInt("status_noads"));
        Assert.False(Unity_PurchaiseIAP.Instance.Status_Admob_Purchase);
        Assert.False(buttons.Button_BuyADS.activeSelf);
        Assert.False(no_ads.activeSelf);
        Assert.Contains("event Purchase/Buy/NO_ADS/1", Tracker.Events);
        // In the next test the same load with true shows one interstitial, so the zero here comes
        // from the no-ads purchase.
        SELNONO_ScenesLoader.Instance.Load_Scene("level1", true);
        Assert.Equal(0, Interstitial.ShownCount);
    }

    [Fact]
    public void Pack_before_sign_in_only_signs_in_and_restore_brings_back_no_ads()
    {
        Host.OpenScene("MainMenu");
        Scenes.BuildLaunch();
        Scenes.BuildMainMenu();
        Host.Frame();
        Store.Paid = true;
        Unity_PurchaseButtonController buttons = Unity_PurchaseButtonController.Instance;
        buttons.Buttton_Buy5000coins();
        Assert.True(Unity_SavedGame.Instance._is_AuthenticateLogin);
        Assert.Equal(0, PlayerInventory.money_count);
        Assert.Equal(0f, PlayerPrefs.GetFloat("local_savedCoins"));
        buttons.Buttton_Buy5000coins();
        Assert.Equal(5000, PlayerInventory.money_count);

        SELNONO_ScenesLoader.Instance.Load_Scene("MainMenu", true);
        Assert.Equal(1, Interstitial.ShownCount);
        // Bought earlier, on this account: restore runs the keychain sync, then no-ads comes back.
        Store.Owned.Add("no_ads");
        buttons.Click_Button_RestorePurchases();
        Assert.Equal("1", FSG.iOSKeychain.Keychain.GetValue("helmet_0"));
        Assert.Equal(1, PlayerPrefs.GetInt("status_noads"));
        Assert.False(buttons.Button_BuyADS.activeSelf);
        // A direct interstitial request after the restore leaves the count at the one shown before
        // it.
        Start_Admob.Instance.ShowInterstitial();
        Assert.Equal(1, Interstitial.ShownCount);
    }
}
