/*
 * Sends the game's analytics: scenes entered, scores, button presses and the end of a session.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Analytics;

public class My_GoogleAnalytics : MonoBehaviour
{
    public static My_GoogleAnalytics Instance { get; private set; }

    private void Awake()
    {
        // Comparing with false uses UnityEngine.Object's bool conversion, so a destroyed instance
        // counts as absent, just as null does.
        if (Instance == false)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            // A later copy removes its whole object, so only the first one keeps receiving calls
            // across loads.
            Destroy(gameObject);
        }
    }

    public void Button_Stop_Session()
    {
        Tracker.StopSession();
    }

    public void What_Scene_Enter(string scene_name)
    {
        Tracker.LogScreen(scene_name);
    }

    public void Send_Score(int score)
    {
        // The label is the name of the scene active at the time of the call, and the score is sent
        // as the event value.
        Tracker.LogEvent("Game", "Score", SceneManager.GetActiveScene().name, score);
    }

    // True when the button doubles the coins, false when it gives 20.
    public void We_Showed_Button_Reward(bool double_coins)
    {
        // The label tells which reward the button offered; the value 1 counts one showing.
        Tracker.LogEvent("Reward", "Showed_Button", double_coins ? "Double_Coins" : "20_Coins", 1);
    }

    public void Click_Show_Rewaerd_Video()
    {
        Tracker.LogEvent("Reward", "Click", "Show_Reward_Video", 1);
    }

    public void Click_Button_NO_ADS()
    {
        // Like the other click and buy events here, this one sends 1 as its value, and its
        // category, action and label tell it apart.
        Tracker.LogEvent("Purchase", "Click", "NO_ADS", 1);
    }

    public void Buy_ADS()
    {
        Tracker.LogEvent("Purchase", "Buy", "NO_ADS", 1);
    }

    public void Aming_Tip()
    {
        Tracker.LogEvent("Settings", "Click", "Aiming_Tip", 1);
    }

    public void Tutorial_Skip_Button()
    {
        Tracker.LogEvent("Tutorial", "Click", "Skip", 1);
    }
}
