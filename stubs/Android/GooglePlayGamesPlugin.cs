// Stand-in for the Google Play Games Android plugin of ralnoBex (com.ralnobex.gamecenter.uxGameCenter): as on a phone, the phone's
// own account signs in when the game starts the service; requests are answered with the values that the game has submitted; its views
// are logged.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace AndroidPlugins
{
    [JavaClass("com.ralnobex.gamecenter.uxGameCenter")]
    public class GooglePlayGamesPlugin : AndroidPlugin
    {
        const string Bridge = "uxGameCenter";
        const int Ok = 0;
        int _nextRequestId;

        public bool Started { get; private set; }

        // What Google Play keeps for the player: achievement percentages and leaderboard scores by id.
        public readonly Dictionary<string, long> Saved = new Dictionary<string, long>();
        readonly HashSet<string> _leaderboards = new HashSet<string>();

        public override object CallStatic(string method, object[] args) { return method == "getInstance" ? this : null; }

        public override object Call(string method, object[] args)
        {
            switch (method)
            {
                case "start": Started = true; UnityPlayer.UnitySendMessage(Bridge, "OnServiceConnected", ""); return null;
                case "isConnected": return Started;
                case "getPlayerNickname": return "";
                case "loadAchievements": return Answer("OnAchievementsReceived", Saved.Keys);
                case "submitAchievements": return Answer("OnAchievementsSubmitted", Save((string[])args[0], ((int[])args[1]).Select(value => (long)value).ToArray()));
                case "showAchievements":
                    Debug.Log("Play Games: achievements " + string.Join(", ", Saved.Where(saved => !_leaderboards.Contains(saved.Key)).Select(saved => saved.Key + " " + saved.Value + "%")));
                    return Answer("OnAchievementsViewClosed", null);
                // The caller hands its string[] of ids as the params array itself: each id is an argument.
                case "loadLeaderboards": return Answer("OnLeaderboardsReceived", args.Cast<string>().Where(Saved.ContainsKey));
                case "submitLeaderboards":
                    _leaderboards.UnionWith((string[])args[0]);
                    return Answer("OnLeaderboardsSubmitted", Save((string[])args[0], (long[])args[1]));
                case "showLeaderboards":
                    Debug.Log("Play Games: leaderboards " + string.Join(", ", _leaderboards.Select(id => id + " " + Saved[id])));
                    return Answer("OnLeaderboardsViewClosed", null);
            }
            return null;
        }

        IEnumerable<string> Save(string[] ids, long[] values)
        {
            for (int i = 0; i < ids.Length; i++)
                Saved[ids[i]] = Saved.TryGetValue(ids[i], out long saved) && saved > values[i] ? saved : values[i];
            return ids;
        }

        // Every request succeeds with the saved values.
        int Answer(string message, IEnumerable<string> ids)
        {
            int requestId = _nextRequestId++;
            var data = ids != null ? ids.Select(id => new { oId = id, oVal = Saved[id] }).ToArray() : null;
            UnityPlayer.UnitySendMessage(Bridge, message, JsonSerializer.Serialize(new { rId = requestId, rc = Ok, data = data }));
            return requestId;
        }
    }
}
