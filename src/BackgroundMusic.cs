/*
 * Keeps a single background-music player alive across scene loads. In Awake the first instance
 * survives loading through DontDestroyOnLoad and becomes Instance, and later copies destroy their
 * own object. CheckMusic defaults the "music" preference to on and stops playback when it is off.
 * OnBackroundSoundChange freezes game time and pauses music when focus is lost, then restores both
 * when focus returns, following GlobalVariables.music.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BackgroundMusic : MonoBehaviour
{
    public static BackgroundMusic Instance;
    /// <summary>
    /// Static, so it outlives scene loads and marks that a surviving player already exists.
    /// </summary>
    private static bool created;
    public AudioSource audio_bg;
    // Use this for initialization
    private void Awake()
    {
        if (!created)
        {
            DontDestroyOnLoad(gameObject);
            created = true;

            Instance = this;
        }
        else
        {
            // Destroy takes effect at the end of the frame, so the duplicate still runs CheckMusic
            // below before it goes.
            Destroy(gameObject);
        }
		
        CheckMusic();
    }
    private void CheckMusic()
    {
        if (!PlayerPrefs.HasKey("music"))
        {
            // Writes 1 before reading because GetBool treats a missing key as 0, which would mute
            // music on the first run.
            PlayerPrefs.SetInt("music", 1);
        }
		
        if (!GlobalVariables.GetBool("music"))
        {
            audio_bg.Stop();
        }
    }
    public void PlayMusic()
    {
        audio_bg.Play();
    }
    public void StopMusic()
    {
        audio_bg.Stop();
    }

    public void OnBackroundSoundChange(bool hasFocus)
    {
        if (hasFocus)
        {
            Time.timeScale = 1;
            Debug.Log("<<<<<<<<<<<<    ФОКУС ПОЯВИЛСЯ баннер  >>>>>>>>>>>>>");
            if (GlobalVariables.music)
                audio_bg.Play();
            else audio_bg.Stop();

            GlobalVariables.is_music_paused = false;
        }

        else
        {
            Debug.Log("<<<<<<<<<<<<    ФОКУС БЫЛ ПОТЕРЕН Баннерт >>>>>>>>>>>>>");
            audio_bg.Pause();
            GlobalVariables.is_music_paused = true;
            // A timeScale of 0 stops everything driven by scaled time until focus returns and it
            // is set back to 1.
            Time.timeScale = 0;
        }
    }
}
