/*
 * Fills the main-menu statistics labels once on Start from the static totals in Player_statistics,
 * so those totals must already be loaded by that point, or the labels show the field defaults.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuStatistics : MonoBehaviour
{
    public Text best_score;
    public Text best_score_2;
    public Text headshots;
    public Text headshots_combo;
    public Text apples;
    public Text arrows;
    public Text accuracy;
    public Text kills;
    public Text deaths;
    public Text money_earned;

    void Start()
    {
        SetStatisticValues();
    }

    void SetStatisticValues()
    {
        best_score.text = "Best score: " + Player_statistics.best_score;
        best_score_2.text = best_score.text;

        headshots.text = "" + Player_statistics.total_headshots_count;
        headshots_combo.text = "" + Player_statistics.total_headshots_combo;

        apples.text = "" + Player_statistics.total_apples_count;

        arrows.text = "" + Player_statistics.total_arrows_count;

        // total_accuracy is already a whole percentage clamped to 0–100, so only the sign is
        // added.
        accuracy.text = "" + Player_statistics.total_accuracy + "%";

        kills.text = "" + Player_statistics.total_kills;
        deaths.text = "" + Player_statistics.total_deaths;

        money_earned.text = "" + Player_statistics.total_money_earned;
    }
}
