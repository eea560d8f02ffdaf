/*
 * Inspector settings for a debug race leaderboard: whether it shows, plus hidden player, level and
 * score-server values.
 */
using UnityEngine;

public class RaceDebugLeaderboard : MonoBehaviour
{
  public bool showLeaderboard = true;
  [HideInInspector]
  public string playerName = "noname";
  [HideInInspector]
  public string levelID = "default";
  [HideInInspector]
  public string leaderboardServer = "http://192.168.5.10/monster/score.php";
}
