// Stands in for the game's REST server: the records it keeps in memory (games, installations with
// their access tokens, players, storage objects, leaderboards and scores, and the mails it would
// have sent).
using System;
using System.Collections.Generic;

namespace Server
{
    /// <summary>A game known to the server: its id and the API key the client signs with.</summary>
    public class Game
    {
        public string Id;
        public string ApiKey;
        /// <summary>In the order they were added; the leaderboard list answers in this order.</summary>
        public List<Leaderboard> Leaderboards = new List<Leaderboard>();

        public Leaderboard FindLeaderboard(string id)
        {
            foreach (Leaderboard lb in Leaderboards)
                if (lb.Id == id) return lb;
            return null;
        }
    }

    /// <summary>One registered device. Its token is the session; a login binds a player to it.</summary>
    public class Installation
    {
        public string Id;
        public string GameId;
        public string PlatformFamily;
        public string DeviceName;
        public string PlatformName;
        /// <summary>Null after a logout; replaced by every renew.</summary>
        public string AccessToken;
        /// <summary>UTC.</summary>
        public DateTime AccessTokenExpiry;
        /// <summary>The player logged in on this installation, or null.</summary>
        public string PlayerId;
    }

    public class Player
    {
        public string Id;
        public string GameId;
        /// <summary>Null for a player made by a Facebook sign-in (no e-mail account).</summary>
        public string Email;
        public string Password;
        public string DisplayName = "";
        public bool Confirmed;
        /// <summary>Sent in the confirmation mail; the confirm link carries it.</summary>
        public string ConfirmToken;
        /// <summary>Sent in the password recovery mail; null when no recovery is open.</summary>
        public string RecoveryToken;
        public string FacebookId;
        /// <summary>The Facebook ids of the friends the client uploaded last.</summary>
        public List<string> FacebookFriends = new List<string>();
        /// <summary>Storage objects by id, each kept as the exact text the client wrote.</summary>
        public Dictionary<string, string> Storage = new Dictionary<string, string>();

        public bool HasAccount { get { return !string.IsNullOrEmpty(Email); } }
    }

    public class Leaderboard
    {
        public string Id;
        public string FriendlyId;
        /// <summary>True for race times (fastest first), false for totals (largest first).</summary>
        public bool LowerIsBetter;
        /// <summary>One best score per player.</summary>
        public List<Score> Scores = new List<Score>();

        public Score Find(string playerId)
        {
            foreach (Score s in Scores)
                if (s.PlayerId == playerId) return s;
            return null;
        }

        public bool IsBetter(long value, long than)
        {
            return LowerIsBetter ? value < than : value > than;
        }

        /// <summary>Best first; equal values keep the order they were reached in.</summary>
        public List<Score> Ranked()
        {
            List<Score> list = new List<Score>(Scores);
            list.Sort((a, b) =>
            {
                int c = LowerIsBetter ? a.Value.CompareTo(b.Value) : b.Value.CompareTo(a.Value);
                return c != 0 ? c : a.Time.CompareTo(b.Time);
            });
            return list;
        }
    }

    public class Score
    {
        public string PlayerId;
        public long Value;
        /// <summary>The "data" object sent with the score (JSON text), or null.</summary>
        public string Data;
        public DateTime Time;
    }

    /// <summary>A mail the server would have sent: a registration confirmation or a password recovery.</summary>
    public class Mail
    {
        public string To;
        public string Kind;
        public string Token;
        public string Link;
    }
}
