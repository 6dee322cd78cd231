/// <summary>
/// A question put to the player, tied to a faction, with a positive and a negative Answer.
/// </summary>
public struct Question
{
    public enum Types
    {
        Common,
        Plot
    }

    public int Id;
    public string Text;
    public int FactionId;
    public Types Type;
    public Answer Positive;
    public Answer Negative;
    public bool Hidden;
    public int PersonId;
}
