/*
 * Loads every scene. Until the tutorial is completed, a request for a game loads the tutorial,
 * which loads the game asked for when it ends. A load with an ad shows an interstitial first.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SELNONO_ScenesLoader : MonoBehaviour
{
    public static SELNONO_ScenesLoader Instance { get; private set; }

    private void Awake()
    {
        if (Instance == false)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void Load_Scene(string scene_name, bool with_ad)
    {
        if (PlayerPrefs.GetInt("tutorial_is_completed") != 1 && (scene_name == "level1" || scene_name == "TwoPlayers"))
        {
            GlobalVariables.next_scene_after_tutorial = scene_name;
            GlobalVariables.tutorial_is_completed = false;
            scene_name = "Tutorial";
        }

        if (with_ad)
        {
            Start_Admob.Instance.ShowInterstitial();
        }

        SceneManager.LoadScene(scene_name);
    }
}
