// Stand-in for the Facebook SDK for Unity (Facebook.Unity): a sign-in service that refuses log-ins unless a test signs a user in.
// The app's scores board keeps each account's last score.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IAccessTokenRefreshResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }

    /// <summary>
    /// No token string, user id or expiry in this stub, unlike the SDK's AccessToken.
    /// </summary>
    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
    }

    class Result : ILoginResult, IAccessTokenRefreshResult, IGraphResult
    {
        public string Error { get; set; }
        public string RawResult { get; set; }
        public bool Cancelled { get; set; }
        public AccessToken AccessToken { get; set; }
        public Texture2D Texture { get; set; }
    }

    public static class FB
    {
        static string _testUserId, _testUserName, _testToken;
        static readonly Dictionary<string, string> _scores = new Dictionary<string, string>(); // account id -> its entry of the board

        static FB()
        {
            EngineHost.Resetting += () =>
            {
                IsInitialized = false;
                _testUserId = _testUserName = _testToken = null;
                _scores.Clear();
                AccessToken.CurrentAccessToken = null;
            };
        }

        /// <summary>
        /// A fixed id in this stub, unlike the SDK, which gives the app id it was configured with.
        /// </summary>
        public static string AppId { get { return "100000000000001"; } }
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        /// <summary>For tests: a Facebook account exists for this user and is signed in (as a remembered session);
        /// later log-ins succeed for it until the next EngineHost.Reset.</summary>
        public static void SignInForTests(string userId, string token, string name = "Test User")
        {
            _testUserId = userId;
            _testToken = token;
            _testUserName = name;
            SignIn();
        }

        static void Deliver<T>(FacebookDelegate<T> callback, T result) where T : IResult
        {
            if (callback != null)
                EngineHost.Post(() => callback(result));
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            EngineHost.Post(() =>
            {
                IsInitialized = true;
                if (onInitComplete != null)
                    onInitComplete();
            });
        }

        /// <summary>
        /// An empty body in this stub, unlike the SDK, which logs an app activation event.
        /// </summary>
        public static void ActivateApp() { }

        /// <summary>
        /// Permissions are ignored in this stub and no login dialog appears, unlike the SDK;
        /// without SignInForTests the result is cancelled.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            Deliver(callback, LogIn());
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            Deliver(callback, LogIn());
        }

        static Result LogIn()
        {
            if (_testUserId == null)
                return new Result { Cancelled = true, RawResult = "{\"cancelled\":true}" };
            return new Result
            {
                AccessToken = SignIn(),
                RawResult = "{\"access_token\":\"" + _testToken + "\",\"user_id\":\"" + _testUserId + "\"}"
            };
        }

        static AccessToken SignIn()
        {
            AccessToken.CurrentAccessToken = new AccessToken();
            return AccessToken.CurrentAccessToken;
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        /// <summary>
        /// No network request in this stub, unlike the SDK: only the paths handled in Graph get an
        /// answer, and any other gets an error result.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            Deliver(callback, Graph(query, method, formData));
        }

        static Result Error(int code, string message)
        {
            return new Result
            {
                Error = message,
                RawResult = "{\"error\":{\"message\":\"" + message + "\",\"type\":\"OAuthException\",\"code\":" + code + "}}"
            };
        }

        static Result Graph(string query, HttpMethod method, IDictionary<string, string> formData)
        {
            if (!IsLoggedIn)
                return Error(2500, "An active access token must be used to query information about the current user.");
            var path = query.Split('?')[0];
            var user = "{\"id\":\"" + _testUserId + "\",\"name\":\"" + _testUserName + "\"}";
            if (path == "me" || path == _testUserId)
                return new Result { RawResult = user };
            if (path.EndsWith("/picture"))
            {
                string width, height;
                int w = 50, h = 50;
                if (formData != null && formData.TryGetValue("width", out width)) int.TryParse(width, out w);
                if (formData != null && formData.TryGetValue("height", out height)) int.TryParse(height, out h);
                return new Result { RawResult = "{}", Texture = new Texture2D(w, h) };
            }
            if (path == AppId + "/scores" && method == HttpMethod.GET)
            {
                return new Result { RawResult = "{\"data\":[" + string.Join(",", _scores.Values) + "]}" };
            }
            string score;
            if (path == "me/scores" && method == HttpMethod.POST && formData != null && formData.TryGetValue("score", out score))
            {
                _scores[_testUserId] = "{\"user\":" + user + ",\"score\":" + int.Parse(score) + "}";
                return new Result { RawResult = "{\"success\":true}" };
            }
            return Error(100, "Unsupported " + method + " request: " + query);
        }

        public static class Mobile
        {
            public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback = null)
            {
                var result = IsLoggedIn
                    ? new Result { AccessToken = SignIn(), RawResult = "{\"access_token\":\"" + _testToken + "\"}" }
                    : Error(2500, "No access token to refresh.");
                Deliver(callback, result);
            }
        }
    }
}
