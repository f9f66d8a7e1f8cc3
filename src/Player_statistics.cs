/*
 * Keeps lifetime totals and per-session counters in static fields and stores the totals in
 * PlayerPrefs. Initialize loads the totals, ResetStatistics clears the session counters, ArrowHit
 * updates hits and the headshot streak during play, and SetTotalValues adds the session to the
 * totals at the end of a game and saves them. Money can also be added and saved alone through
 * AddTotalMoney. Accuracy is never read from storage; it is always worked out again from hits and
 * arrows.
 */
using UnityEngine;

public class Player_statistics : MonoBehaviour
{
    // total
    public static int total_headshots_count;
    public static int total_headshots_combo;
    public static int total_apples_count;
    public static int total_arrows_count;
    public static int total_number_of_hits;
    public static int total_accuracy;
    public static int total_kills;
    public static int total_deaths;
    public static int total_money_earned;

    public static int best_score = 0;

    // session
    public static int headshots_count;
    public static int headshots_in_row;

    public static int apples_count;
    public static int number_of_hits;
    public static int arrows_count;

    public static int kills_count;

    public static void Initialize()
    {
        total_headshots_count = PlayerPrefs.GetInt("total_headshots_count");
        total_headshots_combo = PlayerPrefs.GetInt("total_headshots_combo");

        total_apples_count = PlayerPrefs.GetInt("total_apples_count");

        total_arrows_count = PlayerPrefs.GetInt("total_arrows_count");
        total_number_of_hits = PlayerPrefs.GetInt("total_number_of_hits");
        // Computed from the two values just read, so it has to come after them.
        total_accuracy = GetTotalAccuracy();

        total_kills = PlayerPrefs.GetInt("total_kills");
        total_deaths = PlayerPrefs.GetInt("total_deaths");

        total_money_earned = PlayerPrefs.GetInt("total_money_earned");

        best_score = GetBestScore();
    }

    // session
    public static void ResetStatistics()
    {
        headshots_count = 0;
        headshots_in_row = 0;

        apples_count = 0;

        number_of_hits = 0;
        arrows_count = 0;

        kills_count = 0;
    }

    /// <summary>
    /// A miss or a hit that is not a headshot resets the streak. A headshot with
    /// increase_headshot_counter false counts only as a hit and leaves both the streak and the
    /// headshot count as they were. The record in total_headshots_combo goes up as soon as the
    /// streak passes it, e.g. a streak of 3 against a record of 2 sets the record to 3.
    /// </summary>
    public static void ArrowHit(bool is_hit, bool is_headshot, bool increase_headshot_counter)
    {
        if (is_hit)
        {
            number_of_hits++;

            if (is_headshot)
            {
                if (increase_headshot_counter)
                {
                    headshots_in_row++;
                    headshots_count++;

                    if (total_headshots_combo < headshots_in_row)
                    {
                        total_headshots_combo = headshots_in_row;
                    }
                }
            }
            else
            {
                headshots_in_row = 0;
            }
        }
        else
        {
            headshots_in_row = 0;
        }
    }

    public static void SetTotalValues(int money, int new_best_score)
    {
        total_headshots_count += headshots_count;

        total_apples_count += apples_count;

        total_arrows_count += arrows_count;
        total_number_of_hits += number_of_hits;
        total_accuracy = GetTotalAccuracy();

        total_kills += kills_count;
        // Each call counts one death, so it has to run once per finished game.
        total_deaths++;

        total_money_earned += money;

        // new_best_score replaces best_score as given; no comparison with the stored best is made here.
        best_score = new_best_score;

        SaveTotalValues();
    }

    static void SaveTotalValues()
    {
        PlayerPrefs.SetInt("total_headshots_count", total_headshots_count);
        PlayerPrefs.SetInt("total_headshots_combo", total_headshots_combo);

        PlayerPrefs.SetInt("total_apples_count", total_apples_count);

        PlayerPrefs.SetInt("total_arrows_count", total_arrows_count);
        PlayerPrefs.SetInt("total_number_of_hits", total_number_of_hits);
        PlayerPrefs.SetInt("total_accuracy", total_accuracy);

        PlayerPrefs.SetInt("total_kills", total_kills);
        PlayerPrefs.SetInt("total_deaths", total_deaths);

        PlayerPrefs.SetInt("total_money_earned", total_money_earned);
    }

    public static void AddTotalMoney(int money)
    {
        Debug.Log("AddTotalMoney = " + money);
        total_money_earned += money;
        SaveTotalMoney();
    }

    public static void SaveTotalMoney()
    {
        PlayerPrefs.SetInt("total_money_earned", total_money_earned);
    }

    // current game accuracy
    public static int GetAccuracy()
    {
        int accuracy;
        if (arrows_count > 0)
        {
            // Cast to float before dividing so integer division does not give 0; e.g. 7 hits from
            // 9 arrows gives 77.7, which is cut to 77. No arrows gives 0 instead of a division by
            // zero, and anything above 100, possible when hits outnumber arrows, is clamped to
            // 100.
            accuracy = (int)((float)number_of_hits / arrows_count * 100);
        }
        else
        {
            accuracy = 0;
        }

        if (accuracy > 100)
        {
            accuracy = 100;
        }

        return accuracy;
    }

    // total accuracy
    public static int GetTotalAccuracy()
    {
        // Same formula as GetAccuracy, applied to the totals, and it also writes total_accuracy as
        // it goes.
        if (total_arrows_count > 0)
        {
            total_accuracy = (int)((float)total_number_of_hits / total_arrows_count * 100);
        }
        else
        {
            total_accuracy = 0;
        }

        if (total_accuracy > 100)
        {
            total_accuracy = 100;
        }

        return total_accuracy;
    }

    // total best score
    private static int GetBestScore()
    {
        // Returns the sum of the b_qar and b_qar_k keys when b_qar exists; otherwise falls back to
        // the best_score key, then to 0 when neither exists.
        if (PlayerPrefs.HasKey("b_qar"))
        {
            return (PlayerPrefs.GetInt("b_qar") + PlayerPrefs.GetInt("b_qar_k"));
        }
        else
        {
            if (PlayerPrefs.HasKey("best_score"))
            {
                return PlayerPrefs.GetInt("best_score");
            }
            else return 0;
        }
    }
}
