// Stands in for the game's REST server: the leaderboard routes RaceLeaderboard.cs calls (the board
// list, a player's best score upload, the top or friends-only score list, one player's score).
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Server
{
    public partial class GameServer
    {
        Leaderboard FindBoard(Installation inst, string boardId)
        {
            Leaderboard lb = FindGame(inst.GameId).FindLeaderboard(boardId);
            if (lb == null) throw new ApiError(404, 40405, "unknown leaderboard " + boardId);
            return lb;
        }

        JObject ScoreJson(Leaderboard lb, Score s, bool showData)
        {
            Player p;
            Players.TryGetValue(s.PlayerId, out p);
            JObject o = new JObject
            {
                ["leaderboardId"] = lb.Id,
                ["player"] = PlayerJson(p),
                ["value"] = s.Value,
            };
            if (showData && s.Data != null) o["data"] = JToken.Parse(s.Data);
            return o;
        }

        static bool Flag(Request req, string name, bool otherwise)
        {
            string v = req.Arg(name);
            return v == null ? otherwise : string.Equals(v, "true", StringComparison.OrdinalIgnoreCase);
        }

        // GET leaderboards: [{id, friendlyId}] of the installation's game
        Response ListLeaderboards(Request req)
        {
            Installation inst = Authorize(req);
            JArray arr = new JArray();
            foreach (Leaderboard lb in FindGame(inst.GameId).Leaderboards)
                arr.Add(new JObject { ["id"] = lb.Id, ["friendlyId"] = lb.FriendlyId });
            return Json(arr);
        }

        // GET leaderboards/{id}/scores?count=&friendsOnly=&showData=: the best first. friendsOnly
        // keeps the logged-in player and the players whose Facebook ids it uploaded as friends.
        Response ReadScores(Request req, string boardId)
        {
            Installation inst = Authorize(req);
            Leaderboard lb = FindBoard(inst, boardId);
            int count;
            if (!int.TryParse(req.Arg("count"), out count) || count <= 0) count = 10;
            bool friendsOnly = Flag(req, "friendsOnly", false);
            bool showData = Flag(req, "showData", true);
            Player me = LoggedIn(inst);

            JArray scores = new JArray();
            foreach (Score s in lb.Ranked())
            {
                if (scores.Count >= count) break;
                if (friendsOnly)
                {
                    if (me == null) break;
                    Player p;
                    Players.TryGetValue(s.PlayerId, out p);
                    bool friend = p != null && (p == me || (!string.IsNullOrEmpty(p.FacebookId) && me.FacebookFriends.Contains(p.FacebookId)));
                    if (!friend) continue;
                }
                scores.Add(ScoreJson(lb, s, showData));
            }
            return Json(new JObject { ["leaderboardId"] = lb.Id, ["scores"] = scores });
        }

        // POST leaderboards/{id}/scores {value, data}: kept only when better than the player's best.
        Response UploadScore(Request req, string boardId)
        {
            Installation inst;
            Player me = Me(req, out inst);
            Leaderboard lb = FindBoard(inst, boardId);
            JObject body = JsonObject(req);
            JToken v = body["value"];
            if (v == null || (v.Type != JTokenType.Integer && v.Type != JTokenType.Float)) throw new ApiError(400, 40001, "missing value");
            long value = v.Type == JTokenType.Integer ? (long)v : (long)(double)v;
            JToken data = body["data"];
            string dataText = data != null && data.Type == JTokenType.Object ? data.ToString(Newtonsoft.Json.Formatting.None) : null;

            Score s = lb.Find(me.Id);
            if (s == null)
            {
                s = new Score { PlayerId = me.Id, Value = value, Data = dataText, Time = Now };
                lb.Scores.Add(s);
            }
            else if (lb.IsBetter(value, s.Value))
            {
                s.Value = value;
                s.Data = dataText;
                s.Time = Now;
            }
            return Json(ScoreJson(lb, s, true));
        }

        // GET leaderboards/{id}/scores/global/{playerId|me}: the score with its data; an empty
        // answer when the player has none (the client skips an empty text).
        Response ReadPlayerScore(Request req, string boardId, string playerId)
        {
            Installation inst;
            Player p;
            if (playerId == "me")
            {
                p = Me(req, out inst);
            }
            else
            {
                inst = Authorize(req);
                if (!Players.TryGetValue(playerId, out p) || p.GameId != inst.GameId) throw new ApiError(404, 40403, "unknown player " + playerId);
            }
            Leaderboard lb = FindBoard(inst, boardId);
            Score s = lb.Find(p.Id);
            if (s == null) return new Response();
            return Json(ScoreJson(lb, s, true));
        }
    }
}
