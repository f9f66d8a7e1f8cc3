/*
 * Gives Escape a two-press exit on the menu: the first press hides the other menu panels and the
 * coin display and shows ExitPanel, and the next press calls MainMenu.Instance.Exit.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ExitScript2 : MonoBehaviour //при нажатии кнопки Escape показывает панель выхода, при повторном нажатии закрывает игру
{
    public GameObject PlayPanel;
    public GameObject InfoPanel;
    public GameObject SettingsPanel;
    public GameObject ExitPanel;
    public GameObject StatisticPanel;
    public GameObject Coins;

    /// <summary>
    /// Set once ExitPanel is shown; while it is true, Escape exits the game instead of showing the
    /// panel again, and only ResetExitBool clears it.
    /// </summary>
    bool exit_bool;

    void Start()
    {
    }

    private void Update()
    {

        if (Input.GetKeyDown(KeyCode.Escape))
        {

            if (!exit_bool)
            {
                PlayPanel.SetActive(false);
                InfoPanel.SetActive(false);
                SettingsPanel.SetActive(false);
                ExitPanel.SetActive(true);
                StatisticPanel.SetActive(false);
                Coins.SetActive(false);

                exit_bool = true;

            }

            else 
            {
                MainMenu.Instance.Exit();
            }
        }
    }

    public void ResetExitBool()
    {
        exit_bool = false;
    }

}
