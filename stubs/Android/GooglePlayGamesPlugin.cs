// Stand-in for the Google Play Games Android plugin of ralnoBex (com.ralnobex.gamecenter.uxGameCenter): sign-in never succeeds, unless a test signs in.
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
        const int Ok = 0, NotConnected = -100;
        int _nextRequestId;
        bool _signedIn;

        public bool Started { get; private set; }

        // What Google Play keeps for the player: achievement percentages and leaderboard scores by id.
        public readonly Dictionary<string, long> Saved = new Dictionary<string, long>();

        // For tests: the player signs in; requests are answered from then on.
        public static void SignInForTests()
        {
            Instance<GooglePlayGamesPlugin>()._signedIn = true;
            UnityPlayer.UnitySendMessage(Bridge, "OnServiceConnected", "");
        }

        public override object CallStatic(string method, object[] args) { return method == "getInstance" ? this : null; }

        public override object Call(string method, object[] args)
        {
            switch (method)
            {
                case "start": Started = true; return null;
                case "isConnected": return _signedIn;
                case "getPlayerNickname": return "";
                case "loadAchievements": return Answer("OnAchievementsReceived", Saved.Keys);
                case "submitAchievements": return Answer("OnAchievementsSubmitted", Save((string[])args[0], ((int[])args[1]).Select(value => (long)value).ToArray()));
                case "showAchievements": return Answer("OnAchievementsViewClosed", null);
                // The caller hands its string[] of ids as the params array itself: each id is an argument.
                case "loadLeaderboards": return Answer("OnLeaderboardsReceived", args.Cast<string>().Where(Saved.ContainsKey));
                case "submitLeaderboards": return Answer("OnLeaderboardsSubmitted", Save((string[])args[0], (long[])args[1]));
                case "showLeaderboards": return Answer("OnLeaderboardsViewClosed", null);
            }
            return null;
        }

        IEnumerable<string> Save(string[] ids, long[] values)
        {
            if (!_signedIn)
                return ids;
            for (int i = 0; i < ids.Length; i++)
                Saved[ids[i]] = Saved.TryGetValue(ids[i], out long saved) && saved > values[i] ? saved : values[i];
            return ids;
        }

        // Every request is refused while the player is not signed in; once signed in it succeeds with the saved values.
        int Answer(string message, IEnumerable<string> ids)
        {
            int requestId = _nextRequestId++;
            var data = _signedIn && ids != null ? ids.Select(id => new { oId = id, oVal = Saved[id] }).ToArray() : null;
            UnityPlayer.UnitySendMessage(Bridge, message, JsonSerializer.Serialize(new { rId = requestId, rc = _signedIn ? Ok : NotConnected, data = data }));
            return requestId;
        }
    }
}
