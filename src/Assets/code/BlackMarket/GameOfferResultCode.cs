/// <summary>
/// How a game offer ended: accepted, declined, failed or timed out.
/// </summary>
public enum GameOfferResultCode
{
    Accepted,
    Declined,
    Failed,
    Timeout
}
