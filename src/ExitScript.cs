/*
 * Escape steps back one scene: "Main" loads "MainMenu", "level0" loads "Main", and any other
 * active scene ignores the key.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ExitScript : MonoBehaviour
{
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (SceneManager.GetActiveScene().name == "Main")
				SELNONO_ScenesLoader.Instance.Load_Scene("MainMenu", true);

            else if (SceneManager.GetActiveScene().name == "level0")
				SELNONO_ScenesLoader.Instance.Load_Scene("Main", true);
        }
    }
}
