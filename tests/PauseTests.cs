// Pause in the game: PauseGame with its panel and buttons, the keys and focus
// changes that the engine sends, and the persistent objects that its buttons reach.
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class PauseTests : GameTest
{
    /// <summary>
    /// The level's pause script and the background music source that its buttons control.
    /// </summary>
    PauseGame pause;
    AudioSource music;

    void Level()
    {
        Host.OpenScene("level1");
        // The loader and ad objects the pause buttons reach are created as persistent objects
        // before the level.
        foreach (System.Type t in new[] { typeof(SELNONO_ScenesLoader), typeof(Start_Admob) })
            Scenes.Obj(t.Name, null, t).SetActive(true);
        GameObject bg_music = Scenes.Obj("BackgroundMusic", null, typeof(AudioSource), typeof(BackgroundMusic));
        music = bg_music.GetComponent<AudioSource>();
        bg_music.GetComponent<BackgroundMusic>().audio_bg = music;
        GameObject backdrop = Scenes.Obj("Background", null, typeof(SpriteRenderer), typeof(Background));
        // Four sprites for background ids 1 to 4; id 0 shows none.
        backdrop.GetComponent<Background>().background_sprites = new[] { Scenes.Art("bg_1"), Scenes.Art("bg_2"), Scenes.Art("bg_3"), Scenes.Art("bg_4") };
        bg_music.SetActive(true);
        backdrop.SetActive(true);

        GameObject root = Scenes.Obj("Level");
        Transform canvas = Scenes.Obj("Canvas", root.transform).transform;
        GameInventoryPanel inventory = canvas.gameObject.AddComponent<GameInventoryPanel>();
        inventory.money_count_text = Scenes.Ui<Text>("Coins", canvas);
        inventory.player_weapons = canvas.gameObject.AddComponent<PlayerWeapons>();
        inventory.player_weapons.WeaponsPanel = (RectTransform)Scenes.Ui<Image>("WeaponsPanel", canvas).transform;
        inventory.player_weapons.Weapons_slots_canvas = (RectTransform)Scenes.Ui<Image>("Slots", canvas).transform;
        pause = canvas.gameObject.AddComponent<PauseGame>();
        pause.pause_panel = Scenes.Ui<Image>("PausePanel", canvas).gameObject;
        pause.Shading = Scenes.Ui<Image>("Shading", canvas).gameObject;
        pause.score_text = Scenes.Ui<Text>("Score", canvas).gameObject;
        pause.pause_button = Scenes.Ui<Button>("PauseBt", canvas).gameObject;
        pause.sound_img = Scenes.Ui<Image>("Sound", pause.pause_panel.transform);
        pause.music_img = Scenes.Ui<Image>("Music", pause.pause_panel.transform);
        pause.background_text = Scenes.Ui<Text>("Background", pause.pause_panel.transform);
        pause.sound_on = Scenes.Art("sound_on");
        pause.sound_off = Scenes.Art("sound_off");
        pause.music_on = Scenes.Art("music_on");
        pause.music_off = Scenes.Art("music_off");
        // The panel and shading are hidden before the root is switched on, so the level starts
        // unpaused.
        pause.pause_panel.SetActive(false);
        pause.Shading.SetActive(false);
        root.SetActive(true);
        // One frame runs the scripts' start-up before any test acts.
        Host.Frame();
    }

    /// <summary>
    /// Paused means the panel and shading are shown and the score and pause button are hidden. Time
    /// scale is passed in separately because an invitation pause keeps it at 1 for a second.
    /// </summary>
    void AssertPaused(bool paused, float time_scale)
    {
        Assert.Equal(paused, pause.isPaused);
        Assert.Equal(paused, pause.pause_panel.activeSelf && pause.Shading.activeSelf);
        Assert.Equal(!paused, pause.score_text.activeSelf && pause.pause_button.activeSelf);
        Assert.Equal(time_scale, Time.timeScale);
    }

    [Fact]
    public void Pause_button_escape_and_lost_focus_stop_the_game_and_the_first_two_resume_it()
    {
        Level();
        pause.Pause();
        AssertPaused(true, 0);
        float time = Time.time;
        Host.Run(0.5f);
        // With time scale 0, Time.time does not move during the half second.
        Assert.Equal(time, Time.time);
        pause.Pause();
        AssertPaused(false, 1);

        Host.Key(KeyCode.Escape);
        Host.Frame();
        AssertPaused(true, 0);
        Host.Key(KeyCode.Escape);
        Host.Frame();
        AssertPaused(false, 1);

        pause.SendMessage("OnApplicationFocus", false);
        AssertPaused(true, 0);
        // Regaining focus does not resume: after true and then false, the game is still paused.
        pause.SendMessage("OnApplicationFocus", true);
        pause.SendMessage("OnApplicationFocus", false);
        AssertPaused(true, 0);
    }

    [Fact]
    public void Sound_music_and_background_buttons_switch_the_settings()
    {
        GlobalVariables.sound = true;
        GlobalVariables.music = true;
        Level();
        Assert.Equal(pause.sound_on, pause.sound_img.sprite);
        Assert.Equal(pause.music_on, pause.music_img.sprite);
        Assert.True(music.isPlaying);

        pause.Sound();
        pause.Music();
        Assert.False(GlobalVariables.sound || GlobalVariables.music);
        Assert.Equal(pause.sound_off, pause.sound_img.sprite);
        Assert.Equal(pause.music_off, pause.music_img.sprite);
        Assert.False(music.isPlaying);
        pause.Sound();
        pause.Music();
        Assert.True(GlobalVariables.sound && GlobalVariables.music);
        Assert.Equal(pause.sound_on, pause.sound_img.sprite);
        Assert.Equal(pause.music_on, pause.music_img.sprite);
        Assert.True(music.isPlaying);

        // Music held by an ad stays off when switched on again.
        GlobalVariables.is_music_paused = true;
        pause.Music();
        pause.Music();
        Assert.False(music.isPlaying);

        // From id 3, a press shows background 4. The next press wraps to 0, shows "off", clears
        // the sprite and saves 0. The default of -1 tells a saved 0 from a missing key.
        GlobalVariables.background_id = 3;
        pause.ChangeBackGround();
        Assert.Equal("bg\n4", pause.background_text.text);
        Assert.Equal("bg_4", Background.instance.sprite_renderer.sprite.name);
        pause.ChangeBackGround();
        Assert.Equal("bg\noff", pause.background_text.text);
        Assert.Null(Background.instance.sprite_renderer.sprite);
        Assert.Equal(0, PlayerPrefs.GetInt("background_id", -1));
    }

    [Fact]
    public void Reload_counts_the_level_loads_and_exit_loads_the_main_menu_unfrozen()
    {
        Level();
        pause.Pause();
        // Reloading from a paused game restores time scale 1, counts one more level1 load and sets
        // the exit-or-reload flag; ReloadTwoPlayer counts as well.
        pause.Reload();
        Assert.Equal(1, Assets.All_Scripts.Status_Scene.Inst.count_load_level1_scene);
        Assert.Equal(1, Time.timeScale);
        Assert.True(GlobalVariables.is_exit_or_reload);
        Time.timeScale = 0;
        pause.ReloadTwoPlayer();
        Assert.Equal(2, Assets.All_Scripts.Status_Scene.Inst.count_load_level1_scene);
        Assert.Equal(1, Time.timeScale);

        GlobalVariables.is_exit_or_reload = false;
        Time.timeScale = 0;
        // Exit2 unfreezes time, sets the flag and shows one interstitial. The main menu loads by
        // the next frame, which destroys the level's pause script.
        pause.Exit2();
        Assert.Equal(1, Time.timeScale);
        Assert.True(GlobalVariables.is_exit_or_reload);
        Assert.Equal(1, Interstitial.ShownCount);
        Host.Frame();
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.True(pause == null);
    }

    [Fact]
    public void Invitation_opens_the_pause_layout_and_stops_time_a_second_later()
    {
        Level();
        // An invitation shows the pause layout at once, but time stops only after about a second:
        // still 1 at 0.9 s and 0 by 1.1 s.
        pause.Pause_if_invitation(true);
        AssertPaused(true, 1);
        Host.Run(0.9f);
        Assert.Equal(1, Time.timeScale);
        Host.Run(0.2f);
        Assert.Equal(0, Time.timeScale);
        pause.Pause_if_invitation(false);
        AssertPaused(false, 1);
        // Closed within the second: time goes on.
        pause.Pause_if_invitation(true);
        pause.Pause_if_invitation(false);
        Host.Run(1.1f);
        Assert.Equal(1, Time.timeScale);
    }
}
