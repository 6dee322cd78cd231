/// <summary>
/// Event carrying a coin count, which CoinsUpdater displays as the new value.
/// </summary>
public class CoinsChangedEvent : GameEvent
{
    public int Coins;      

    public CoinsChangedEvent(int coins)
    {
        Coins = coins;
    }
}
