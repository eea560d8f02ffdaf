/*
 * Menu state whose leaderboard button handler forwards to RepopulateLeaderboard, and that method
 * has an empty body.
 */
using UnityEngine;

public class MenuLeaderboardScript : MenuStateBaseScript
{
    private UIWidget ButtonLeaderboard;
    private GameObject LeaderboardWindow;

    public void OnButtonLeaderboardPress()
    {
        RepopulateLeaderboard();
    }

    public void RepopulateLeaderboard()
    {
    }
}
