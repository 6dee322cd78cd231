/// <summary>
/// A reply to a Question: cost, per-faction reputation and possible follow-up question.
/// </summary>
public struct Answer
{
    public string Text;
    public string Mark;
    public int Cost;
    public int[] Reputation;
    public int NextQuestionId;
    public float NextQuestionChance;
    public string FunText;
    public AnswerResult Result;
}
