/*
 * Sends the best score to the leaderboard while the player is signed in.
 */
using UnityEngine;

public class Leaderboard : MonoBehaviour
{
    public string leaderboard_id = "best_score";

    public void IncludeScoreInLeaderboard(int b_qar, int b_qar_k)
    {
        if (Social.localUser.authenticated)
        {
            int best_score = b_qar + b_qar_k;
            Social.ReportScore(best_score, leaderboard_id, (bool success) =>
            {
                Debug.Log("Leaderboard: best score " + best_score + " reported: " + success);
            });
        }
    }
}
