/*
 * Keeps the current run's score, the saved best score and the game-over summary. The score is held
 * as two ints whose sum is shown: qar starts at a random negative value and qar_k at its negation,
 * and AddPoint raises qar by one. The best score is saved in PlayerPrefs the same way, under
 * "b_qar" and "b_qar_k". At game over, ShowGameOverCanvas shows the final score, reports it,
 * updates and saves the best score, fills the statistics panel and offers a rewarded-video button
 * chosen by the coin total.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ScoreController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; other classes reach the score through it.
    /// </summary>
    public static ScoreController instance { get; private set; }


    public GameObject GameOverCanvas;

    public Text score_text_in_game;
    public Text score_text_in_game_over_panel;

    public Text best_score_text;

    public Text headshots_count_text;
    public Text shot_down_apples_count_text;
    public Text released_arrows_count_text;
    public Text money_count_text;
    public Text accuracy_text;


    int qar;
    public int qar_k;

    public int b_qar;
    public int b_qar_k;

    float startTime;

    public Leaderboard leader_board;




    void Awake()
    {
        instance = this;
    }


    void Start()
    {
        GameOverCanvas.SetActive(false);
        // Random.Range with ints excludes the upper bound, so qar falls between -100 and -11. With
        // qar = -37, qar_k = 37 and the shown score is 0; three AddPoint calls make qar -34, shown
        // as 3.
        qar = Random.Range(-100, -10);
        qar_k = -qar;

        //setting best score
        if (!PlayerPrefs.HasKey("b_qar"))
        {
            // When only the "best_score" key exists, its value moves into "b_qar" with "b_qar_k"
            // at 0, that key is removed and the score goes to the leaderboard. With neither key
            // present, both new keys start at 0.
            if (PlayerPrefs.HasKey("best_score"))
            {
                b_qar = PlayerPrefs.GetInt("best_score");

                PlayerPrefs.SetInt("b_qar", b_qar);
                PlayerPrefs.SetInt("b_qar_k", 0);

                PlayerPrefs.DeleteKey("best_score");

                leader_board.IncludeScoreInLeaderboard(b_qar, b_qar_k);
            }

            else
            {
                PlayerPrefs.SetInt("b_qar", 0);
                PlayerPrefs.SetInt("b_qar_k", 0);
            }
        }

        // Both keys exist from here on, so the best score is always read back as the sum of its
        // two parts.
        b_qar = PlayerPrefs.GetInt("b_qar");
        b_qar_k = PlayerPrefs.GetInt("b_qar_k");

        best_score_text.text = "best: " + (b_qar + b_qar_k);
    }


    public void AddPoint() 
    {
        qar++;
        UpdateScoreCount();
    }

    void UpdateScoreCount()
    {
        score_text_in_game.text = string.Empty + (qar + qar_k);
    }



    public void ShowGameOverCanvas()
    {
        GameOverCanvas.SetActive(true);

        score_text_in_game_over_panel.text = "Score: " + (qar + qar_k);

        My_GoogleAnalytics.Instance.Send_Score(qar + qar_k);

        UptadeBestScore();

        ShowMiniStatistic();

        ShowRewartedButton();
    }

    void UptadeBestScore()
    {
        // Compares sums rather than parts, since each run has its own split. On a new best, both
        // parts are saved and sent to the leaderboard, and the share button is hidden and then
        // shown again after 1 second through Invoke by method name.
        if (qar + qar_k > b_qar + b_qar_k)
        {
            b_qar = qar;
            b_qar_k = qar_k;

            PlayerPrefs.SetInt("b_qar", b_qar);
            PlayerPrefs.SetInt("b_qar_k", b_qar_k);

            best_score_text.text = "Best: " + (b_qar + b_qar_k);

            leader_board.IncludeScoreInLeaderboard(b_qar, b_qar_k);

            share_button.SetActive(false);
            Invoke("ShowShareButton", 1);
        }
    }

    void ShowMiniStatistic()
    {
        headshots_count_text.text = "x " + Player_statistics.headshots_count;
        shot_down_apples_count_text.text = "x " + Player_statistics.apples_count;
        released_arrows_count_text.text = "x " + Player_statistics.arrows_count;
        money_count_text.text = string.Empty + (GameInventoryPanel.instance.money_count + GameInventoryPanel.instance.money_count_offset);
        accuracy_text.text = " "+ Player_statistics.GetAccuracy() + "%";

        // Pushes the coin total (money_count plus money_count_offset) and the best score into
        // Player_statistics after the panel texts are filled.
        Player_statistics.SetTotalValues(GameInventoryPanel.instance.money_count + GameInventoryPanel.instance.money_count_offset, b_qar + b_qar_k);
    }



//Share and social
    [Header("Share")]
    public GameObject share_button;
    public RectTransform share_right;
    public RectTransform new_high_score;

    void ShowShareButton()
    {
        share_button.SetActive(true);
    }




//Money and Admob
    [Header("Money")]
    public RectTransform money;


    public RectTransform rewarted_button;
    public RectTransform Rewarted_button_20_coins;

    /// <summary>
    /// Records which rewarded button was offered: true for the under-20-coins button, false for the
    /// regular one.
    /// </summary>
    public bool coins_less_20;

    void ShowRewartedButton()
    {
        // Nothing is offered unless a reward video is loaded and the coin total is not negative.
        // Both branches slide the money display in first and scale the chosen button up only once
        // that move completes; 20 coins or more picks rewarted_button, fewer picks
        // Rewarted_button_20_coins.
        if (Start_Admob.Instance.RewardVideoIsLoaded() && GameInventoryPanel.instance.money_count + GameInventoryPanel.instance.money_count_offset >= 0)
        {
            if (GameInventoryPanel.instance.money_count + GameInventoryPanel.instance.money_count_offset >= 20)
            {
                My_GoogleAnalytics.Instance.We_Showed_Button_Reward(true);

                money.DOAnchorPos(new Vector2(-12f, -43.2f), 0.5f).SetEase(Ease.OutBounce).OnComplete(() =>
                {
                    rewarted_button.DOScale(1, 0.5f).SetEase(Ease.OutBounce);
                });

                coins_less_20 = false;
            }
            else
            {
                My_GoogleAnalytics.Instance.We_Showed_Button_Reward(false);

                money.DOAnchorPos(new Vector2(-12f, -43.2f), 0.5f).SetEase(Ease.OutBounce).OnComplete(() =>
                {
                    Rewarted_button_20_coins.DOScale(1, 0.5f).SetEase(Ease.OutBounce);
                });

                coins_less_20 = true;
            }
        }
    }



    public void ShowRewardVideo()
    {
        Start_Admob.Instance.ShowRewardVideo();
    }


    /// <summary>
    /// Does not change the coin count: it shrinks rewarted_button, then enlarges the money display
    /// and re-reads the total from GameInventoryPanel.
    /// </summary>
    public void DoubleMoney()
    {
        rewarted_button.DOScale(0, 0.5f).SetEase(Ease.OutBounce).OnComplete(() =>
        {
            money.DOScale(1.2f, 0.5f).SetEase(Ease.OutBounce);

            money_count_text.text = string.Empty + (GameInventoryPanel.instance.money_count + GameInventoryPanel.instance.money_count_offset);
        });
    }

    /// <summary>
    /// Counterpart of DoubleMoney for the under-20-coins button.
    /// </summary>
    public void HideRewardedButton()
    {
        Rewarted_button_20_coins.DOScale(0, 0.5f).SetEase(Ease.OutBounce).OnComplete(() =>
        {
            money.DOScale(1.2f, 0.5f).SetEase(Ease.OutBounce);

            money_count_text.text = string.Empty + (GameInventoryPanel.instance.money_count + GameInventoryPanel.instance.money_count_offset);
        });
    }
}
