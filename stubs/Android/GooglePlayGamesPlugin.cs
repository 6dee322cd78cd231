// Stand-in for the Google Play Games Android plugin of ralnoBex (com.ralnobex.gamecenter.uxGameCenter): sign-in never succeeds, it stays not connected.
using UnityEngine;

namespace AndroidPlugins
{
    [JavaClass("com.ralnobex.gamecenter.uxGameCenter")]
    public class GooglePlayGamesPlugin : AndroidPlugin
    {
        const string Bridge = "uxGameCenter";
        const int NotConnected = -100;
        int _nextRequestId;

        public bool Started { get; private set; }

        public override object CallStatic(string method, object[] args) { return method == "getInstance" ? this : null; }

        public override object Call(string method, object[] args)
        {
            switch (method)
            {
                case "start": Started = true; return null;
                case "isConnected": return false;
                case "getPlayerNickname": return "";
                case "loadAchievements": return Answer("OnAchievementsReceived");
                case "submitAchievements": return Answer("OnAchievementsSubmitted");
                case "showAchievements": return Answer("OnAchievementsViewClosed");
                case "loadLeaderboards": return Answer("OnLeaderboardsReceived");
                case "submitLeaderboards": return Answer("OnLeaderboardsSubmitted");
                case "showLeaderboards": return Answer("OnLeaderboardsViewClosed");
            }
            return null;
        }

        // Every request is refused: the player is not signed in.
        int Answer(string message)
        {
            int requestId = _nextRequestId++;
            UnityPlayer.UnitySendMessage(Bridge, message, "{\"rId\":" + requestId + ",\"rc\":" + NotConnected + "}");
            return requestId;
        }
    }
}
