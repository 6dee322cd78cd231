using Facebook.Unity;
using NiceJson;

public enum FBErrorKind
{
    None,
    NoResult,
    Cancelled,
    AccessTokenExpiration,
    Other
}

// Reads a Facebook result (login, graph call or token refresh; null when a call gave up) as success or a kind of error.
public class FBResultParser
{
    // Graph API error code of an invalid or expired access token.
    const int ACCESS_TOKEN_ERROR_CODE = 190;

    public bool Success { get; private set; }
    public string ErrorMessage { get; private set; }
    public FBErrorKind ErrorKind { get; private set; }

    public FBResultParser(IResult result)
    {
        if (result == null)
        {
            ErrorKind = FBErrorKind.NoResult;
            ErrorMessage = "Facebook: no result";
        }
        else if (!string.IsNullOrEmpty(result.Error))
        {
            ErrorMessage = result.Error;
            ErrorKind = ErrorCode(result.RawResult) == ACCESS_TOKEN_ERROR_CODE ? FBErrorKind.AccessTokenExpiration : FBErrorKind.Other;
        }
        else if (result.Cancelled)
        {
            ErrorKind = FBErrorKind.Cancelled;
            ErrorMessage = "Facebook: cancelled";
        }
        else
            Success = true;
    }

    // The "code" of {"error": {"code": ...}} in a raw Graph API answer, or 0.
    static int ErrorCode(string raw)
    {
        JsonNode json = string.IsNullOrEmpty(raw) ? null : JsonNode.ParseJsonString(raw);
        JsonNode error = json == null ? null : json["error"];
        return error == null ? 0 : error.GetInt("code", 0);
    }
}
