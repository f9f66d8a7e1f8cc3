/*
 * Plays a click sound and delays a scene load or quit by the clip's length so the click can be
 * heard first. Awake caches that length; the delayed actions run through Invoke by method name.
 */
using UnityEngine;
public class ButtonSound : MonoBehaviour
{
    private string target;
    private float clip_durection;
    public AudioSource audio_sound;
    private void Awake()
    {
        // The clip is read once, so a clip swapped later does not change the delay.
        clip_durection = audio_sound.clip.length;
    }
    public void PlaySound()
    {
        if (!GlobalVariables.sound)
            return;

        // A click still playing is not restarted.
        if (audio_sound.isPlaying)
            return;

        audio_sound.Play();//проигрывание звука нажатия на кнопку
    }
    public void PlaySoundAndLoadScene(string scene_to_load)
    {
        // Pending actions are cancelled first, so on repeated taps only the last request runs.
        CancelInvoke("LoadScene");
        CancelInvoke("ExitGame");
        PlaySound();
        // The scene name is kept in a field because Invoke cannot pass arguments to LoadScene.
        target = scene_to_load;
        // The delay is the clip length even when sound is off and nothing plays.
        Invoke("LoadScene", clip_durection);
    }
    void LoadScene()
    {
        SELNONO_ScenesLoader.Instance.Load_Scene(target, true);
    }
    public void PlaySoundAndExitGame()
    {
        CancelInvoke("LoadScene");
        PlaySound();
        Invoke("ExitGame", clip_durection);
    }
    private void ExitGame()
    {
        Application.Quit();
    }
}
