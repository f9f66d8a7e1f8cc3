/*
 * Toggles pause by showing the pause panel and shading, hiding the score and pause button, and
 * setting Time.timeScale to 0; the Escape key and loss of app focus both go through the same Pause
 * toggle. The sound and music buttons flip flags in GlobalVariables, and SwitchSetting, also run
 * on Start, brings the button sprites and the background music in line with them. Every exit and
 * reload handler puts timeScale back to 1, because Unity keeps that value across scene loads and a
 * scene left while paused would start frozen.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Assets.All_Scripts;
using DG.Tweening;

// Паузит, показывает звук и музыку
public class PauseGame : MonoBehaviour
{
    public GameObject pause_panel;
    public GameObject Shading;
    public GameObject score_text;
    public GameObject pause_button;

    /// <summary>
    /// True while the pause layout is open; Pause reads it to decide which way to toggle, and
    /// OnApplicationFocus checks it so losing focus never unpauses.
    /// </summary>
    public bool isPaused;

    [Header("Sound")]
    public Image sound_img;
    public Sprite sound_on;
    public Sprite sound_off;

    [Header("Music")]
    public Image music_img;
    public Sprite music_on;
    public Sprite music_off;
    public Text background_text;

    /// <summary>
    /// Assigned in Awake, so other scripts can only reach it after this object has awoken; a second
    /// instance would replace the first.
    /// </summary>
    public static PauseGame instance
    {
        get; private set;
    }

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        SwitchSetting();
    }

    /// <summary>
    /// Each call flips between the paused and running layouts, so the pause button and the Escape
    /// key share one path and always stay in step with isPaused.
    /// </summary>
    public void Pause()
    {
        if (!isPaused)
        {
            isPaused = true;
            pause_panel.SetActive(true);
            Shading.SetActive(true);
            score_text.SetActive(false);
            pause_button.SetActive(false);
            Time.timeScale = 0;
        }
        else
        {
            isPaused = false;
            pause_panel.SetActive(false);
            Shading.SetActive(false);
            score_text.SetActive(true);
            pause_button.SetActive(true);
            Time.timeScale = 1;
        }
    }

    /// <summary>
    /// With true, it opens the pause layout but lets the game run for one more second before
    /// freezing it, unless the layout was closed by then; the delayed call is told to ignore the
    /// time scale, so its timer keeps running whatever timeScale is. With false, it closes the
    /// layout exactly as Pause does.
    /// </summary>
    public void Pause_if_invitation(bool pause)
    {
        if (pause)
        {
            isPaused = true;
            pause_panel.SetActive(true);
            Shading.SetActive(true);
            score_text.SetActive(false);
            pause_button.SetActive(false);
            Time.timeScale = 1;
            DOVirtual.DelayedCall(1, () =>
            {
                if (isPaused)
                    Time.timeScale = 0;
            }, true);
        }
        else
        {
            isPaused = false;
            pause_panel.SetActive(false);
            Shading.SetActive(false);
            score_text.SetActive(true);
            pause_button.SetActive(true);
            Time.timeScale = 1;
            Debug.Log("<<<<<<< ------ Сработал 4444 --- >>>>>>> ");
        }
    }

    public void Reload()
    {
        GlobalVariables.is_exit_or_reload = true;
        GameInventoryPanel.instance.player_weapons.SaveWeapons();
        Status_Scene.Inst.count_load_level1_scene++;
      
        // Must be reset here, since pausing leaves timeScale at 0 and that value would carry into
        // the reloaded scene.
        Time.timeScale = 1;
    }

    public void ReloadTwoPlayer()
    {
        Status_Scene.Inst.count_load_level1_scene++;

        Time.timeScale = 1;
    }

    public void Exit()  // Exit В УРОВНЕ !!!!!!!!!!
    {
        GlobalVariables.is_exit_or_reload = true;
        GameInventoryPanel.instance.player_weapons.SaveWeapons();
        Time.timeScale = 1;
    }



    /// <summary>
    /// Кнопка для загрузки главного меню
    /// </summary>
    public void Exit2()
    {
        GlobalVariables.is_exit_or_reload = true;
        GameInventoryPanel.instance.player_weapons.SaveWeapons();
        Time.timeScale = 1;
        SELNONO_ScenesLoader.Instance.Load_Scene("MainMenu", true);
    }

    public void ExitTwoPlayer()
    {
        Time.timeScale = 1;
    }

    // Проверка на возможность паузы
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (!isPaused)
            {
                Pause();
            }
            else
            {
                Pause();
            }
        }
    }

    // Проверка на резварачивание приложения
    void OnApplicationFocus(bool hasFocus)
    {
        // Only ever pauses: regaining focus does nothing, so the player resumes by hand.
        if (!hasFocus && !isPaused)
        {
            Pause();
        }
    }

    // смена изображения кнопки звука в зависимости от глобальной переменной
    void SwitchSetting()
    {
        if (GlobalVariables.sound)
        {
            sound_img.sprite = sound_on;
        }
        else
        {
            sound_img.sprite = sound_off;
        }

        if (GlobalVariables.music)
        {
            music_img.sprite = music_on;
            // Music is started only when it is not already playing and not flagged as paused, so
            // syncing again after each toggle does not restart a running track.
            if (BackgroundMusic.Instance.GetComponent<AudioSource>().isPlaying == false && (GlobalVariables.is_music_paused == false))
            {
                BackgroundMusic.Instance.PlayMusic();
            }
        }
        else
        {
            music_img.sprite = music_off;
            BackgroundMusic.Instance.StopMusic();
        }
    }

    public void Sound()
    {
        GlobalVariables.sound = (GlobalVariables.sound) ? false : true;
        SwitchSetting();
    }

    public void Music()
    {
        GlobalVariables.music = (GlobalVariables.music) ? false : true;
        SwitchSetting();
    }

    public void ChangeBackGround()
    {
        Background.instance.ChangeBackground();
        // Runs after ChangeBackground, so the label shows the new id; 0 is shown as off, and any
        // other id is printed under bg, e.g. id 2 gives "bg" with "2" on the next line.
        if(GlobalVariables.background_id == 0)
        {
            background_text.text = "bg\noff";
        }
        else
        {
            background_text.text = "bg\n" + GlobalVariables.background_id;
        }
    }
}
