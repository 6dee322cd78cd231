/*
 * Wraps the Facebook Unity SDK for login, profile, avatar and score requests, and caches the
 * results in the static User and Leaders fields. Every Graph call goes through CallApi, which
 * retries once after refreshing an expired access token and otherwise passes null to its callback
 * on failure. Login and the leaderboard refresh run as coroutines on SceneController.Instance, and
 * each keeps its Coroutine handle in a static field so a second start is refused while one runs.
 * The picture, profile and score requests report null or false without calling the SDK when no one
 * is logged in.
 */
#region Imports

using Alpha;
using Facebook.Unity;
using NiceJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Action = System.Action;

#endregion

public static class FacebookHelper
{
    public static string[] READ_PERMISSIONS = new string[]
    {
        "user_friends"
    };

    public static string[] PUBLISH_PERMISSIONS = new string[]
    {
        "publish_actions"
    };

    public const int LEADERBOARD_LENGTH = 4;
    public static readonly Vector2 DEFAULT_AVATAR_SIZE = new Vector2(85.0f, 85.0f);
    /// <summary>
    /// Current player's profile, filled by RequestUserData and cleared by Logout; SubmitScores and
    /// the leaderboard refresh read it.
    /// </summary>
    public static FBUserData User;
    /// <summary>
    /// Last built leaderboard, sorted and at most LEADERBOARD_LENGTH long; its pictures serve as a
    /// cache for the next refresh.
    /// </summary>
    public static List<FBUserData> Leaders;

    /// <summary>
    /// If the SDK is already initialized the callback runs at once. Otherwise it runs after FB.Init
    /// finishes, even when initialization failed, so callers must check FB.IsInitialized
    /// themselves.
    /// </summary>
    public static void Init(InitDelegate onInitComplete = null)
    {
        if (FB.IsInitialized)
        {
            if (onInitComplete != null)
            {
                onInitComplete();
            }
            return;
        }
        
        FB.Init(() =>
        {
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
            }
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        },
        isGameShown =>
        {
        });
    }

    /// <summary>
    /// Non-null while a login is in progress; LoginCoroutine clears it before calling back, so a
    /// new login may start from inside the callback.
    /// </summary>
    private static Coroutine _loginCoroutine = null;

    public static void Login(FacebookDelegate<ILoginResult> callback)
    {
        if (_loginCoroutine != null)
        {
            Debug.LogError("FacebookHelper.Login(): you can't call this method twice");
            return;
        }
        _loginCoroutine = SceneController.Instance.StartCoroutine(LoginCoroutine(callback));
    }

    /// <summary>
    /// Logs in in two steps: read permissions, then a 1.5 second pause, then publish permissions.
    /// The callback always gets the result of the last step that ran.
    /// </summary>
    private static IEnumerator LoginCoroutine(FacebookDelegate<ILoginResult> callback)
    {
        // 0 while the SDK answer is pending, 1 on success, -1 on error or cancel; the SDK callback
        // sets it and the loops below poll it once per frame.
        var trigger = 0;
        ILoginResult result = null;

        FB.LogInWithReadPermissions(READ_PERMISSIONS, res =>
        {
            var parsed = new FBResultParser(res);
            result = res;
            if (!parsed.Success || res.Cancelled)
            {
                Debug.LogError(parsed.ErrorMessage);
                trigger = -1;
            }
            else
            {
                trigger = 1;
            }
        });

        while(trigger == 0)
        {
            yield return null;
        }

        // If the read step fails the publish step is skipped and the session is left as is.
        if (trigger == -1)
        {
            _loginCoroutine = null;
            if (callback != null)
            {
                callback(result);
            }
            yield break;
        }

        yield return new WaitForSeconds(1.5f);
        // Reset so the second wait loop blocks until the publish answer arrives.
        trigger = 0;

        FB.LogInWithPublishPermissions(PUBLISH_PERMISSIONS, res =>
        {
            var parsed = new FBResultParser(res);
            result = res;
            if (!parsed.Success || res.Cancelled)
            {
                Debug.LogError(parsed.ErrorMessage);
                trigger = -1;
            }
            else
            {
                trigger = 1;
            }
        });

        while (trigger == 0)
        {
            yield return null;
        }

        // A failed or cancelled publish step logs out, which also clears User and Leaders, yet the
        // callback below still gets the failing result.
        if (trigger == -1)
        {
            Logout();
        }

        _loginCoroutine = null;
        if (callback != null)
        {
            callback(result);
        }
    }

    public static void Logout()
    {
        FB.LogOut();
        User = null;
        Leaders = null;
    }

    /// <summary>
    /// On success the callback gets the result; on any other failure it gets null. If the token has
    /// expired and refreshAccessTokenIfNeed is set, the token is refreshed and the call repeated
    /// once with the flag off, so a second expiry ends in null instead of another refresh.
    /// </summary>
    private static void CallApi(string query,
        HttpMethod method,
        FacebookDelegate<IGraphResult> callback = null,
        IDictionary<string, string> formData = null,
        bool refreshAccessTokenIfNeed = true)
    {
        FB.API(query, method, res =>
        {
            var parsed = new FBResultParser(res);
            if (parsed.Success)
            {
                callback(res);
            }
            else if (refreshAccessTokenIfNeed && parsed.ErrorKind == FBErrorKind.AccessTokenExpiration)
            {
                FB.Mobile.RefreshCurrentAccessToken(refreshResult =>
                {
                    Debug.LogFormat("Facebook REFRESH TOKEN: result = '{0}'", refreshResult.RawResult);
                    var refreshParsed = new FBResultParser(refreshResult);
                    if (refreshParsed.Success)
                    {
                        CallApi(query, method, callback, formData, false);
                    }
                    else
                    {
                        callback(null);
                    }
                });
            }
            else
            {
                callback(null);
            }
        }, formData);
    }

    /// <summary>
    /// Does nothing when callback is null; otherwise the callback gets the texture, or null when
    /// not logged in or on failure. Missing sizes default to DEFAULT_AVATAR_SIZE, so a plain call
    /// asks for 85 by 85.
    /// </summary>
    public static void RequestUserPicture(Action<Texture2D> callback,
        string userId = "me", 
        int? width = null, 
        int? height = null,
        string type = null )
    {
        if (callback == null) return;
        if (!FB.IsLoggedIn)
        {
            callback(null);
            return;
        }

        var formData = new Dictionary<string, string>();
        if (type != null)
        {
            formData.Add("type", type);
        }
        if (width == null)
        {
            width = (int)DEFAULT_AVATAR_SIZE.x;
        }
        if (height == null)
        {
            height = (int)DEFAULT_AVATAR_SIZE.y;
        }
        formData.Add("height", height.Value.ToString());
        formData.Add("width", width.Value.ToString());
            
        CallApi(userId + "/picture", HttpMethod.GET, res =>
        {
            var parsed = new FBResultParser(res);
            if (parsed.Success)
            {
                callback(res.Texture);
            }
            else
            {
                callback(null);
            }
        }, formData);
    }

    public static void RequestUserIdAndName(Action<FBUserData> callback, string userId = "me")
    {
		if (callback == null) 
			return;
		
        if (!FB.IsLoggedIn)
        {
            callback(null);
            return;
        }

        // Only the id and name fields are asked for; the callback gets null on failure, on an
        // empty body or when the JSON does not parse.
        CallApi(userId + "?fields=id,name", HttpMethod.GET, res =>
        {
            var parsed = new FBResultParser(res);
            if (parsed.Success && !string.IsNullOrEmpty(res.RawResult))
            {
                var json = JsonNode.ParseJsonString(res.RawResult);
                FBUserData user = null;
                if (json != null)
                {
                    user = new FBUserData(json);
                }
                callback(user);
            }
            else
            {
                callback(null);
            }
        });
    }

    /// <summary>
    /// Called with a one-parameter lambda, this overload is picked over RequestScores(Action). The
    /// callback gets one FBUserData per entry of the response's "data" array, or null if the array
    /// is absent or empty.
    /// </summary>
    public static void RequestScores(Action<FBUserData[]> callback)
    {
        if (callback == null) return;
        if (!FB.IsLoggedIn)
        {
            callback(null);
            return;
        }

        var appId = FB.AppId;

        CallApi(appId + "/scores", HttpMethod.GET, res =>
        {
            var parsed = new FBResultParser(res);
            if (parsed.Success && !string.IsNullOrEmpty(res.RawResult))
            {
                var json = JsonNode.ParseJsonString(res.RawResult);
                var data = json["data"];
                if (data == null || data.Count == 0)
                {
                    callback(null);
                    return;
                }
                var users = new FBUserData[data.Count];
                for (var i = 0; i < data.Count; i++)
                {
                    users[i] = new FBUserData(data[i]["user"]);
                    // A missing score reads as 0.
                    users[i].Score = data[i].GetInt("score", 0);
                }
                callback(users);
            }
            else
            {
                callback(null);
            }
        });
    }

    /// <summary>
    /// A negative score, the default, submits User.Score instead, so User must be loaded first. The
    /// callback gets false when not logged in, otherwise whether the POST succeeded.
    /// </summary>
    public static void SubmitScores(int score = -1, Action<bool> callback = null)
    {
        if (!FB.IsLoggedIn)
        {
            if (callback != null)
            {
                callback(false);
            }
            return;
        }

        if (score < 0)
        {
            score = User.Score;
        }

        var formData = new Dictionary<string, string>();
        formData.Add("score", score.ToString());

        CallApi("me/scores", HttpMethod.POST, res =>
        {
            if (callback != null)
            {
                var parsed = new FBResultParser(res);
                callback(parsed.Success);
            }
        }, formData);
    }

    // retrieve id, name and picture for current user
    public static void RequestUserData(Action callback = null)
    {
        // Sets User to the result, null on failure. A picture is fetched only when the user has
        // none, and the callback runs after that fetch or at once otherwise.
        RequestUserIdAndName(data => 
        {
            User = data;
            if (User != null && User.Picture == null)
            {
                RequestUserPicture(tex =>
                {
                    // Checked again because User may have been replaced or cleared while the
                    // picture loaded.
                    if (User != null)
                    {
                        User.Picture = tex;
                    }
                    if (callback != null)
                        callback();
                });
            }
            else if(callback != null)
                callback();
        });
    }

    // retrieve scores for both user and his friends
    // pictures are loaded only for the leaders kept in the leaderboard
    public static bool RequestScores(Action callback = null)
    {
        // Returns false without starting anything while a refresh is already running. The callback
        // runs only if the refresh ends with a non-empty leaderboard.
        if (_requestScoresCoroutine != null)
        {
            return false;
        }
        _requestScoresCoroutine = SceneController.Instance.StartCoroutine(RequestScoresCoroutine(callback));
        return true;
    }

    private static Coroutine _requestScoresCoroutine = null;

    private static IEnumerator RequestScoresCoroutine(Action callback)
    {
        bool trigger = false;
        FBUserData[] users = null;

        // request scores
        RequestScores(arr =>
        {
            users = arr;
            trigger = true;
        });

        while (!trigger)
        {
            yield return null;
        }

        List<FBUserData> leaders = null;
        if (users != null)
        {
            leaders = users.ToList();
            // sort by score
            leaders.Sort();
        }
            
        // if leaders is empty, just exit
        if (leaders == null || leaders.Count == 0)
        {
            // StartCoroutine runs this body up to its first yield before RequestScores stores the
            // handle, so clearing the field earlier would be overwritten and later refreshes
            // refused.
            yield return null; // not before RequestScores has kept this coroutine
            _requestScoresCoroutine = null;
            yield break;
        }

        // update user score
        if (User != null)
        {
            // Raises User.Score to the server value when the server has more, never lowers it. The
            // search waits one frame for each entry that is not the user.
            for (var i = 0; i < users.Length; i++)
            {
                if (users[i].Id == User.Id)
                {
                    if (users[i].Score > User.Score)
                    {
                        User.Score = users[i].Score;
                    }
                    break;
                }
                yield return null;
            }
        }

        // here we trim leaders up to LEADERBOARD_LENGTH items
        // also look for user info within leaders
        // if found - replace its entry with User
        var count = leaders.Count < LEADERBOARD_LENGTH ? leaders.Count : LEADERBOARD_LENGTH;
        // Example: 6 sorted entries give count 4, so only the first four are kept.
        var newLeaders = new List<FBUserData>(count);

        var userFound = false;
        for (var i = 0; i < count; i++)
        {
            var leader = leaders[i];
            // The user's own entry is replaced by the shared User object, so its score and picture
            // come from User.
            if (User != null && leader.Id == User.Id)
            {
                // if this is user - add to newLeaders
                newLeaders.Add(User);
                userFound = true;
            }
            else
            {
                // check if our leader was already loaded
                var cached = 
                    Leaders != null 
                    && Leaders.Count > 0 
                    ? Leaders.Find(item => item.Id == leader.Id) 
                    : null;
                
                if (cached != null)
                {
                    // Reusing the picture from the previous board by Id avoids a new download.
                    leader.Picture = cached.Picture;
                }

                // if its avatar is missing - load it
                if (leader.Picture == null)
                {
                    // Loads in the background; the picture lands on this object after Leaders has
                    // been assigned and the callback has run.
                    PictureRequest(leader);
                }
                newLeaders.Add(leader);
            }
        }

        // if user not found - add the User info and pop the last one if the board is over full
        if (!userFound && User != null)
        {
            // Example: 4 entries plus User make 5; after sorting, the entry at index 4 is dropped,
            // and User stays only if its score places it in the first four.
            newLeaders.Add(User);
            // sort by score
            newLeaders.Sort();
            // trim
            if (newLeaders.Count > LEADERBOARD_LENGTH)
            {
                newLeaders.RemoveAt(LEADERBOARD_LENGTH);
            }
        }
        else
        {
            // sort by score
            newLeaders.Sort();
        }

        // Replaced as a whole, so readers never see a half-built list.
        Leaders = newLeaders;

        _requestScoresCoroutine = null;

        // update user's in-game score
        if (User != null && User.Score > Player.RealPlayer.LongestRule)
        {
            // The in-game best is raised to the Facebook score, never lowered.
            Player.RealPlayer.LongestRule = User.Score;
        }

        if (callback != null)
            callback();
    }

    private static void PictureRequest(FBUserData leader)
    {
        // load its avatar
        RequestUserPicture(tex =>
        {
            // On failure the texture is null and the leader is left without a picture.
            leader.Picture = tex;
        }, leader.Id);
    }
}
