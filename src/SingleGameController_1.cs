/*
 * Holds round-level state for the single-player game and runs game over. Start resets per-round
 * globals and statistics. PlayerDead marks the player dead, and one second later GameOver shows
 * the score screen, hides the in-game canvases, and hides and saves the inventory.
 */
using UnityEngine;

public class SingleGameController_1 : MonoBehaviour 
{
    public static SingleGameController_1 instance { get; private set; } //статическая ссылка на класс, любой другой класс может обратиться к этому классу и его публичным переменным

    public bool isPlayerDead;
    public bool isGameOver;

    public GameObject Canvas;
    public GameObject Skills_Canvas;
    public GameObject PausePanel;
    public GameObject ScoreText;

    public Transform camera_trs;
    public GameObject player;

    public bool is_helmet_on_player;

    public bool use_helmet_with_gold_bonus;

    public bool use_helmet_with_aim;

    public int gold_bonus_count;

    public bool firs_enemy_was_killed;
    
    void Awake()
    {
        instance = this; 
    }
	
	void Start () 
    {
        GlobalVariables.is_exit_or_reload = false;

        Player_statistics.ResetStatistics();

        FloatingTextController.GetCanvas();
	}

    public void PlayerDead()
    {
        isPlayerDead = true;

        // Invoke finds GameOver by its name string, so renaming the method breaks this delayed
        // call.
        Invoke("GameOver", 1);
    }


    void GameOver()
    {
        isGameOver = true;

        ScoreController.instance.ShowGameOverCanvas();

        Canvas.SetActive(false);
        Skills_Canvas.SetActive(false);
        PausePanel.SetActive(false);
        ScoreText.SetActive(false);

        GameInventoryPanel.instance.Hide();

        GameInventoryPanel.instance.SaveInventory();

        // Counts a game over that comes before firs_enemy_was_killed has been set.
        if (!firs_enemy_was_killed)
            GlobalVariables.deaths_from_first_enemy_count++;
    }
}
