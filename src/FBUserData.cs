using System;
using NiceJson;
using UnityEngine;

// A Facebook user as the leaderboard shows it. Sort() puts the highest score first.
public class FBUserData : IComparable<FBUserData>
{
    public string Id;
    public int Score;
    public Texture2D Picture;

    public FBUserData(string id)
    {
        Id = id;
    }

    // From a Graph API user object ({"id": ..., "name": ...}).
    public FBUserData(JsonNode json)
    {
        Id = json.GetString("id", null);
    }

    public int CompareTo(FBUserData other)
    {
        return other.Score.CompareTo(Score);
    }
}
