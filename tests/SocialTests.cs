/*
 * Checks the main menu's cross-promotion buttons and the score and analytics paths. Buttons builds
 * a new SocialButtons and runs one frame, so each call acts as a new visit that reads the coins
 * and flags saved by earlier visits; opened links are read back from Host.opened_urls. The second
 * test plays level games through Game, checks the best score in PlayerPrefs and on the
 * leaderboard, then launches the app and reads Tracker's events.
 */
using System.Linq;
using Analytics;
using GooglePlayGames;
using UnityEngine;
using Xunit;

public class SocialTests : GameTest
{
    // The main menu's cross-promotion buttons, on a new visit to the menu.
    SocialButtons Buttons()
    {
        // Each call builds a new object, so its start-up logic runs again on whatever earlier
        // visits saved.
        GameObject root = Scenes.Obj("Social", null, typeof(SocialButtons));
        SocialButtons social = root.GetComponent<SocialButtons>();
        social.app1_bt = Scenes.Obj("app1", root.transform);
        social.app2_bt = Scenes.Obj("app2", root.transform);
        social.app3_bt = Scenes.Obj("app3", root.transform);
        social.app4_bt = Scenes.Obj("app4", root.transform);
        root.SetActive(true);
        Host.Frame();
        return social;
    }

    static bool[] Shown(SocialButtons s)
    {
        return new[] { s.app1_bt.activeSelf, s.app2_bt.activeSelf, s.app3_bt.activeSelf, s.app4_bt.activeSelf };
    }

    [Fact]
    public void Cross_promotion_buttons_give_their_coins_once_and_links_open()
    {
        PlayerInventory.money_count = 10;
        SocialButtons social = Buttons();
        Assert.Equal(new[] { true, false, false, false }, Shown(social));
        social.OpenApp1();
        Assert.Equal("market://details?id=com.selnono.TheVikings", Host.opened_urls.Last());
        // 1009 is 999 above the 10 coins set first, and opening the link hides the button.
        Assert.Equal(1009, PlayerPrefs.GetInt("money_count"));
        Assert.False(social.app1_bt.activeSelf);

        social = Buttons();
        // The next visit shows only the second button, so they appear one at a time, in order.
        Assert.Equal(new[] { false, true, false, false }, Shown(social));
        social.OpenApp2();
        social.OpenApp3();
        social.OpenApp4();
        // The last three buttons add 2506 - 1009 = 1497 coins, and a later visit shows none of
        // them.
        Assert.Equal(2506, PlayerPrefs.GetInt("money_count"));
        Assert.Equal(new[] { false, false, false, false }, Shown(Buttons()));

        social.bt_MoreApp();
        social.bt_RateApp();
        social.bt_Facebook();
        // Skip(4) passes over the four app links opened above.
        Assert.Equal(new[] { "market://search?q=pub:SELNONO", "market://details?id=com.selnono.TheSpearman", "https://www.facebook.com/TelmeTorGames" },
            Host.opened_urls.Skip(4));
    }

    [Fact]
    public void Best_score_reaches_the_board_only_signed_in_and_analytics_records_scenes_and_buttons()
    {
        Host.OpenScene("level1");
        Scenes9.Singletons(typeof(Start_Admob), typeof(My_GoogleAnalytics), typeof(Unity_SavedGame));
        Game(3);
        // The best score, 3, is stored in one of two keys, so the test checks their sum.
        Assert.Equal(3, PlayerPrefs.GetInt("b_qar") + PlayerPrefs.GetInt("b_qar_k"));
        Assert.Empty(PlayGamesPlatform.ReportedScores);
        // Before Timer_Start no score is reported; after it, the better game's 5 is reported.
        Unity_SavedGame.Instance.Timer_Start();
        Game(5);
        Assert.Equal(new long[] { 5 }, PlayGamesPlatform.ReportedScores["best_score"]);

        Scenes.Launch(data_path);
        Host.Run(3.1f);
        Assert.Contains("screen MainMenu", Tracker.Events);
        MainMenu.Instance.Click_Button_No_Ads();
        MainMenu.Instance.Exit();
        Assert.Equal(new[] { "event Purchase/Click/NO_ADS/1", "session end" }, Tracker.Events.TakeLast(2));
        Assert.True(Host.quit_requested);
    }

    /// <summary>
    /// Plays level 0 to a death with the given number of points, then waits 1.1 s after PlayerDead.
    /// </summary>
    static void Game(int points)
    {
        SingleGameController_1 game = Scenes9.Level(0);
        for (int i = 0; i < points; i++)
            ScoreController.instance.AddPoint();
        game.PlayerDead();
        Host.Run(1.1f);
    }
}
