/*
 * Runs the settings menu. It keeps local copies of sound, music, hand side, invitation and aiming
 * tip, writes changes to both PlayerPrefs and GlobalVariables, and redraws labels and icons
 * through SwitchSetting. Awake either copies the values already in GlobalVariables or, on the
 * first run of the process, loads them from PlayerPrefs with defaults and pushes them into
 * GlobalVariables. Each button handler flips its value, stores it in both places and redraws;
 * AimingTip also rebuilds the live aim display.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameSettings : MonoBehaviour {
    [Header("Sound")]
    public bool sound;
    public Image sound_img;
    public Sprite sound_on, sound_off;

    [Header("Music")]
    public bool music;
    public Image music_img;
    public Sprite music_on, music_off;

    [Header("Background")]
    public Text background_text;

    [Header("Player_potision")]
    public bool player_potision;
    public Text player_potision_text;
    public Image left_img, right_img;
    public Sprite player_potision_spr, player_potision_empty_spr;

    [Header("Invitation")]
    public bool invitation;
    public Text invitation_text;
    public Image invitation_img;
    public Sprite invitation_spr_on, invitation_spr_off;

    [Header("Aiming_tip")]
    public int aiming_tip;
    public Text aiming_tip_text;
    public Image aiming_tip_img;
    public Sprite aiming_tip_spr_1, aiming_tip_spr_2;

    private void Awake()
    {
        // The flag is set to true at the end of the else branch, so preferences are loaded only on
        // the first Awake of a run; later scene loads reuse the static values.
        if (GlobalVariables.is_first_launch == true)
        {
			Debug.Log("is_first_launch____________________________________");
            sound = GlobalVariables.sound;
            music = GlobalVariables.music;
            player_potision = GlobalVariables.player_potision;
            invitation = GlobalVariables.invitation;
            aiming_tip = GlobalVariables.aiming_tip;
            SwitchSetting();
        }
        else
        {
            GlobalVariables.tutorial_is_completed = true;

            // Defaults are written before reading because GetBool reads a missing key as 0;
            // without them a first run would start with sound, music and the hand setting off.
            if (!PlayerPrefs.HasKey("player_potision"))
                PlayerPrefs.SetInt("player_potision", 1);
            if (!PlayerPrefs.HasKey("sound"))
                PlayerPrefs.SetInt("sound", 1);
            if (!PlayerPrefs.HasKey("music"))//проверка зажата ли музыка выключена
                PlayerPrefs.SetInt("music", 1);

            player_potision = GlobalVariables.GetBool("player_potision");
            sound = GlobalVariables.GetBool("sound");
            music = GlobalVariables.GetBool("music");

            if (!PlayerPrefs.HasKey("aiming_tip"))
            {
                // A first run gets aiming tip 2, the line style.
                PlayerPrefs.SetInt("aiming_tip", 2);
                aiming_tip = 2;
            }
            else aiming_tip = PlayerPrefs.GetInt("aiming_tip");

            // No default is written here, so a missing key yields false and replaces the field's
            // initial true.
            invitation = GlobalVariables.GetBool("invitation"); ;
            if (!PlayerPrefs.HasKey("background_id"))
                PlayerPrefs.SetInt("background_id", 0);

            GlobalVariables.background_id = PlayerPrefs.GetInt("background_id");

            // The hand setting is also handed to Status_Scene.Inst so the camera orientation there
            // matches.
            Assets.All_Scripts.Status_Scene.Inst.MainCamera_orientation = player_potision; 
            GlobalVariables.player_potision = player_potision;
            GlobalVariables.sound = sound;
            GlobalVariables.music = music;
            GlobalVariables.aiming_tip = aiming_tip;
            GlobalVariables.invitation = invitation;
            SwitchSetting();
            GlobalVariables.is_first_launch = true;
        }
    }

    void SwitchSetting()
    {
        if (invitation)
        {
            invitation_text.text = "Invitation";
            invitation_img.sprite = invitation_spr_on;
        }
        else
        {
            invitation_text.text = "Invitation";
            invitation_img.sprite = invitation_spr_off;
        }
        if (player_potision)
        {
            player_potision_text.text = "Left hand";
            left_img.sprite = player_potision_spr;
            right_img.sprite = player_potision_empty_spr;
        }
        else
        {
            player_potision_text.text = "Right hand";
            left_img.sprite = player_potision_empty_spr;
            right_img.sprite = player_potision_spr;
        }
        if (sound)
        {
            sound_img.sprite = sound_on;
        }
        else
        {
            sound_img.sprite = sound_off;
        }
        if (music)
        {
            music_img.sprite = music_on;
        }
        else
        {
            music_img.sprite = music_off;
        }
        Debug.Log("aiming_tip = " + aiming_tip);
        // Values outside 0 to 2 leave the label and image as they were.
        if (aiming_tip == 0)
        {
            aiming_tip_text.text = "Aiming Tip OFF";
            aiming_tip_img.sprite = player_potision_empty_spr;
        }
        else if (aiming_tip == 1)
        {
            aiming_tip_text.text = "Aiming Tip";
            aiming_tip_img.sprite = aiming_tip_spr_1;
        }
        else if(aiming_tip == 2)
        {
            aiming_tip_text.text = "Aiming Tip";
            aiming_tip_img.sprite = aiming_tip_spr_2;
        }
        // Background 0 is shown as off, any other id by its number, for example "Background 2".
        if (GlobalVariables.background_id == 0)
        {
            background_text.text = "Background OFF";
        }
        else background_text.text = "Background " + GlobalVariables.background_id;
    }

    public void Button_Invitation()
    {
        if (invitation)
            invitation = false;
        else
            invitation = true;

        GlobalVariables.SetBool("invitation", invitation);
        GlobalVariables.invitation = invitation;
        SwitchSetting();
    }

    public void PlayerPotision()
    {
        if (player_potision)
            player_potision = false;
        else
            player_potision = true;

        GlobalVariables.SetBool("player_potision", player_potision);
        GlobalVariables.player_potision = player_potision;
        Assets.All_Scripts.Status_Scene.Inst.MainCamera_orientation = player_potision;
        SwitchSetting();
    }
    public void Sound()
    {
        if (sound)
        {
            // The sprite is set here and again by SwitchSetting below, so both paths show the same
            // icon.
            sound_img.sprite = sound_off;
            sound = false;
            GlobalVariables.SetBool("sound", false);
        }
        else
        {
            sound_img.sprite = sound_on;
            sound = true;
            GlobalVariables.SetBool("sound", true);
        }
        GlobalVariables.sound = sound;

        SwitchSetting();
    }
    public void Music()
    {
        if (music)
        {
            music = false;
            GlobalVariables.SetBool("music", false);
            // Playback changes at once through the persistent player, not only on the next scene.
            BackgroundMusic.Instance.StopMusic();
        }
        else
        {
            music = true;
            GlobalVariables.SetBool("music", true);
            BackgroundMusic.Instance.PlayMusic();
        }

        GlobalVariables.music = music;

		SwitchSetting();
    }

    private bool is_aiming_tip_button_pressed;
    /// <summary>
    /// Reports to analytics only on the first press in this component's lifetime. The value cycles
    /// 0, 1, 2, then back to 0, and ReInit applies the new style straight away.
    /// </summary>
    public void AimingTip()
    {
        if(!is_aiming_tip_button_pressed)
        {
            is_aiming_tip_button_pressed = true;
            My_GoogleAnalytics.Instance.Aming_Tip();
        }
        aiming_tip++;
        if (aiming_tip > 2)
            aiming_tip = 0;

        PlayerPrefs.SetInt("aiming_tip", aiming_tip);
        GlobalVariables.aiming_tip = aiming_tip;

        SwitchSetting();
        AimTips.instance.ReInit();
    }

    public void ChangeBackground()
    {
        Background.instance.ChangeBackground();
        // The label reads background_id after ChangeBackground runs, so it shows whatever value
        // that call left.
        if (GlobalVariables.background_id == 0)
        {
            background_text.text = "Background OFF";
        }
        else background_text.text = "Background " + GlobalVariables.background_id;
    }
}
