// The main menu and the settings with background, music and camera.
using System.Reflection;
using Analytics;
using Assets.All_Scripts;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MainMenuTests : GameTest
{
    /// <summary>
    /// Flags for reading the private instance fields of the menu scripts.
    /// </summary>
    const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

    /// <summary>
    /// The default of 3.1 s matches the launch timing: 0.1 + 2 + 1 s until MainMenu is active.
    /// </summary>
    void OpenMenu(float seconds = 3.1f)
    {
        Scenes.Launch(data_path);
        Host.Run(seconds);
    }

    static GameObject NoAds()
    {
        // No_Ads is a private field, read by reflection from the live MainMenu.
        return (GameObject)typeof(MainMenu).GetField("No_Ads", Private).GetValue(MainMenu.Instance);
    }

    static void Escape()
    {
        // The key takes effect only in the frame that follows, so each press runs one frame.
        Host.Key(KeyCode.Escape);
        Host.Frame();
    }

    [Fact]
    public void Main_menu_shows_the_saved_totals_and_coins_and_offers_no_ads_and_video()
    {
        PlayerPrefs.SetInt("best_score", 77);
        PlayerPrefs.SetInt("total_arrows_count", 8);
        PlayerPrefs.SetInt("total_number_of_hits", 6);
        PlayerPrefs.SetInt("total_kills", 5);
        // A negative coin count is shown as 0 and saved back as 0.
        PlayerPrefs.SetInt("money_count", -30);
        OpenMenu();
        MainMenuStatistics s = Scenes.statistics;
        Assert.Equal("Best score: 77", s.best_score.text);
        Assert.Equal("Best score: 77", s.best_score_2.text);
        // Accuracy is hits over arrows: 6 of 8 gives 75%.
        Assert.Equal("75%", s.accuracy.text);
        Assert.Equal("5", s.kills.text);
        Assert.Equal("0", Scenes.shop.money_count_text.text);
        Assert.Equal(0, PlayerPrefs.GetInt("money_count"));
        Unity_PurchaseButtonController b = Unity_PurchaseButtonController.Instance;
        Assert.True(NoAds().activeSelf && b.Button_BuyADS.activeSelf && b.Button_RewardON.activeSelf);
        Assert.False(b.Button_RewardOFF.activeSelf);
    }

    [Fact]
    public void No_ads_bought_and_no_video_hide_their_buttons()
    {
        PlayerPrefs.SetInt("status_noads", 1);
        // The menu opens at 3.1 s, so stopping at 2.9 s lets the video be marked unloaded before
        // the menu's first check, and the next 0.2 s reaches it.
        OpenMenu(2.9f);
        object video = typeof(Start_Admob).GetField("reward_video", Private).GetValue(Start_Admob.Instance);
        typeof(RewardedVideo).GetProperty("IsLoaded").SetValue(video, false);
        Host.Run(0.2f);
        Unity_PurchaseButtonController b = Unity_PurchaseButtonController.Instance;
        Assert.False(NoAds().activeSelf || b.Button_BuyADS.activeSelf || b.Button_RewardON.activeSelf);
        Assert.True(b.Button_RewardOFF.activeSelf);
    }

    [Fact]
    public void Escape_shows_the_exit_panel_then_quits_and_back_returns()
    {
        OpenMenu();
        Transform canvas = Scenes.shop.transform;
        // The exit script and its six panels are built by hand under the shop canvas, with only
        // the exit panel hidden.
        ExitScript2 exit = Scenes.Obj("Exit", canvas, typeof(ExitScript2)).GetComponent<ExitScript2>();
        string[] names = { "PlayPanel", "InfoPanel", "SettingsPanel", "StatisticPanel", "Coins", "ExitPanel" };
        GameObject[] panels = new GameObject[6];
        for (int i = 0; i < 6; i++)
            typeof(ExitScript2).GetField(names[i]).SetValue(exit, panels[i] = Scenes.Obj(names[i], canvas));
        panels[5].SetActive(false);

        // The first Escape hides the five other panels and shows only the exit panel.
        Escape();
        for (int i = 0; i < 6; i++)
            Assert.Equal(i == 5, panels[i].activeSelf);
        // After ResetExitBool, one Escape does not quit; the next one quits and records the
        // session end.
        exit.ResetExitBool();
        Escape();
        Assert.False(Host.quit_requested);
        Escape();
        Assert.True(Host.quit_requested);
        Assert.Contains("session end", Tracker.Events);

        // A shop panel turns the exit script off; Escape there goes back.
        exit.enabled = false;
        ExitScriptFromShop shop = Scenes.Obj("Back", canvas, typeof(ExitScriptFromShop)).GetComponent<ExitScriptFromShop>();
        shop.PlayPanel = panels[0];
        shop.CurrentPanel = Scenes.Obj("HelmetsPanel", canvas);
        shop.exit_script = exit;
        // With a shop panel open, Escape shows the play panel, switches the exit script back on
        // and hides that shop panel.
        Escape();
        Assert.True(panels[0].activeSelf && exit.enabled);
        Assert.False(shop.CurrentPanel.activeSelf);
    }

    [Fact]
    public void Escape_in_main_and_level0_goes_back_a_scene()
    {
        Host.OpenScene("level0");
        Scenes.Obj("Loader", null, typeof(SELNONO_ScenesLoader), typeof(Start_Admob)).SetActive(true);
        Scenes.Obj("Exit", null, typeof(ExitScript)).SetActive(true);
        // Every newly loaded scene gets its own ExitScript, so Escape keeps working after each
        // change: level0 goes back to Main, then Main goes back to MainMenu.
        SceneManager.sceneLoaded += (scene, mode) => Scenes.Obj("Exit", null, typeof(ExitScript)).SetActive(true);
        Escape();
        Assert.Equal("Main", SceneManager.GetActiveScene().name);
        Escape();
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void Button_sound_clicks_with_sound_on_and_acts_after_the_clip()
    {
        OpenMenu();
        GameObject go = Scenes.Obj("Click", null, typeof(AudioSource), typeof(ButtonSound));
        ButtonSound button = go.GetComponent<ButtonSound>();
        button.audio_sound = go.GetComponent<AudioSource>();
        // The action waits for the clip's 0.5 s whether or not it plays: nothing happens at 0.4 s,
        // and it has happened by 0.6 s.
        button.audio_sound.clip = new AudioClip { length = 0.5f };
        go.SetActive(true);
        // With sound off, the clip is not played but the delay still applies.
        GlobalVariables.sound = false;
        button.PlaySoundAndExitGame();
        Assert.False(button.audio_sound.isPlaying);
        Host.Run(0.4f);
        Assert.False(Host.quit_requested);
        Host.Run(0.2f);
        Assert.True(Host.quit_requested);

        GlobalVariables.sound = true;
        button.PlaySoundAndLoadScene("Shop");
        Assert.True(button.audio_sound.isPlaying);
        Host.Run(0.4f);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Host.Run(0.2f);
        Assert.Equal("Shop", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void Settings_start_from_defaults_and_each_button_saves_and_shows_its_state()
    {
        OpenMenu();
        GameSettings g = Scenes.settings;
        // On a first launch the settings are saved with their defaults: 1 for each switch and 2
        // for the aiming tip.
        foreach (string key in new[] { "player_potision", "sound", "music", "invitation" })
            Assert.Equal(1, PlayerPrefs.GetInt(key));
        Assert.Equal(2, PlayerPrefs.GetInt("aiming_tip"));
        Assert.True(GlobalVariables.player_potision && GlobalVariables.sound && GlobalVariables.music && Status_Scene.Inst.MainCamera_orientation);
        Assert.Equal("Left hand", g.player_potision_text.text);
        Assert.Equal(g.aiming_tip_spr_2, g.aiming_tip_img.sprite);
        Assert.Equal("Background OFF", g.background_text.text);

        g.Sound();
        Assert.Equal(0, PlayerPrefs.GetInt("sound"));
        Assert.Equal(g.sound_off, g.sound_img.sprite);
        g.Music();
        Assert.Equal(0, PlayerPrefs.GetInt("music"));
        Assert.False(BackgroundMusic.Instance.audio_bg.isPlaying);
        g.PlayerPotision();
        // The hand setting and the main camera's orientation change together.
        Assert.False(GlobalVariables.GetBool("player_potision") || Status_Scene.Inst.MainCamera_orientation);
        Assert.Equal("Right hand", g.player_potision_text.text);
        g.Button_Invitation();
        Assert.Equal(0, PlayerPrefs.GetInt("invitation"));
        Assert.Equal(g.invitation_spr_off, g.invitation_img.sprite);

        // A later Awake (the menu opened again) takes the settings from GlobalVariables.
        SceneManager.LoadScene("MainMenu");
        Host.Run(0.1f);
        g = Scenes.settings;
        Assert.Equal("Right hand", g.player_potision_text.text);
        Assert.Equal(g.sound_off, g.sound_img.sprite);
        // Music was off before the reload, so one press turns it on and starts the background
        // track.
        g.Music();
        Assert.True(BackgroundMusic.Instance.audio_bg.isPlaying);
        Assert.Equal(g.music_on, g.music_img.sprite);
    }

    [Fact]
    public void Aiming_tip_and_background_cycle_and_reinit()
    {
        OpenMenu();
        // A stand-alone AimTips with its line renderer, both points and the trajectory point
        // prefab.
        AimTips tips = Scenes.Obj("AimTips", null, typeof(LineRenderer), typeof(AimTips)).GetComponent<AimTips>();
        tips.line_rnd = tips.GetComponent<LineRenderer>();
        tips.point_1 = Scenes.Obj("point_1", tips.transform);
        tips.point_2 = Scenes.Obj("point_2", tips.transform);
        tips.TrajectoryPointPrefeb = Host.Prefab("TrajectoryPoint");
        tips.gameObject.SetActive(true);
        GameSettings g = Scenes.settings;
        // The aiming tip cycles 2 → 0 → 1 → 2: 0 shows nothing, 1 shows a trajectory of 7 points,
        // and 2 shows the line.
        g.AimingTip();
        Assert.Equal(0, PlayerPrefs.GetInt("aiming_tip"));
        Assert.False(tips.show_line || tips.show_trajectory || g.aiming_tip_text.text != "Aiming Tip OFF");
        g.AimingTip();
        Assert.Equal(g.aiming_tip_spr_1, g.aiming_tip_img.sprite);
        Assert.True(tips.show_trajectory && !tips.show_line);
        Assert.Equal(7, tips.trajectoryPoints.Count);
        g.AimingTip();
        Assert.Equal(2, GlobalVariables.aiming_tip);
        Assert.True(tips.show_line && !tips.show_trajectory);
        Assert.Single(Tracker.Events, e => e.Contains("Aiming_Tip"));

        for (int id = 1; id <= 5; id++)
        {
            // The background id runs 1 to 4 and then wraps to 0, which is off. For example, the
            // fifth press saves 5 % 5 = 0, shows "Background OFF" and clears the sprite.
            g.ChangeBackground();
            Assert.Equal(id % 5, PlayerPrefs.GetInt("background_id"));
            Assert.Equal(id < 5 ? "Background " + id : "Background OFF", g.background_text.text);
            Assert.Equal(id < 5 ? "bg_" + id : null, Background.instance.sprite_renderer.sprite?.name);
        }
    }

    [Fact]
    public void Background_and_music_keep_the_first_copy_and_music_follows_pref_and_focus()
    {
        // With music saved as off, the background track does not start at launch.
        PlayerPrefs.SetInt("music", 0);
        Scenes.Launch(data_path);
        Background bg = Background.instance;
        BackgroundMusic music = BackgroundMusic.Instance;
        Assert.False(music.audio_bg.isPlaying);
        GameObject bg_copy = null, music_copy = null;
        // Each scene loaded after launch gets a second Background and BackgroundMusic. The first
        // instances stay the singletons, and the copies are destroyed.
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            bg_copy = Scenes.Obj("Background", null, typeof(SpriteRenderer), typeof(Background));
            music_copy = Scenes.Obj("BackgroundMusic", null, typeof(AudioSource), typeof(BackgroundMusic));
            music_copy.GetComponent<BackgroundMusic>().audio_bg = music_copy.GetComponent<AudioSource>();
            bg_copy.SetActive(true);
            music_copy.SetActive(true);
        };
        Host.Run(3.1f);
        Assert.True(bg == Background.instance && music == BackgroundMusic.Instance && bg && music);
        Assert.False(bg_copy || music_copy);

        GlobalVariables.music = true;
        // Losing focus stops time and the music and marks it paused; regaining focus undoes all
        // three.
        music.OnBackroundSoundChange(false);
        Assert.True(Time.timeScale == 0 && GlobalVariables.is_music_paused && !music.audio_bg.isPlaying);
        music.OnBackroundSoundChange(true);
        Assert.True(Time.timeScale == 1 && !GlobalVariables.is_music_paused && music.audio_bg.isPlaying);
    }

    [Fact]
    public void Camera_takes_a_colour_reports_the_scene_and_takes_the_hand_side()
    {
        // The camera is tested alone in level1 after the launch objects are built, with the screen
        // 1440 pixels wide.
        Scenes.BuildLaunch();
        Host.OpenScene("level1");
        Screen.width = 1440;
        GameObject cam = Scenes.Obj("Main Camera", null, typeof(Camera), typeof(CameraController));
        cam.tag = "MainCamera";
        CameraController c = cam.GetComponent<CameraController>();
        c.cam = cam.GetComponent<Camera>();
        c.colors = new[] { new Color(1, 0, 0), new Color(0, 1, 0), new Color(0, 0, 1) };
        cam.SetActive(true);
        Host.Frame();
        Assert.Contains("screen level1", Tracker.Events);
        Assert.Equal(18, c.cam.orthographicSize);
        Assert.Equal(new Vector3(0, 2, 10), cam.transform.position);
        Assert.Equal(180, cam.transform.eulerAngles.y, 3);
        // The starting colour is not fixed, so the test finds its index and expects each press to
        // step to the next colour, wrapping. For example, starting at 2 gives 0, 1, 2.
        int first = System.Array.IndexOf(c.colors, c.cam.backgroundColor);
        for (int i = 1; i <= 3; i++)
        {
            c.ChangeColor();
            Assert.Equal(c.colors[(first + i) % 3], c.cam.backgroundColor);
        }
    }
}
