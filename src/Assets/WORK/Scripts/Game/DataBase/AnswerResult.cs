/*
 * Holds one answer outcome that can be turned into an Answer and written to or read from a binary
 * stream. Only Text, Cost, InvokeTurn and the reputation values are stored, while Chance, MinStep
 * and MaxStep are not.
 */
using System.IO;

public struct AnswerResult : ISerializable
{
    public static readonly AnswerResult Empty = new AnswerResult();
    public float Chance;
    public string Text;
    public int Cost;
    public int MinStep;
    public int MaxStep;
    public int[] Reputation;
    public int InvokeTurn;

	/// <summary>
	/// Empty has Chance 0, so it reports IsEmpty, and any negative chance also counts as empty.
	/// </summary>
	public bool IsEmpty => Chance <=0;

	//не игровая логика должна быть, но работает нормально.
	public Answer ConvertToAnswer()
    {
        return new Answer
        {
            FunText = Text,
            Cost = Cost,
            Reputation = Reputation,
            NextQuestionId = -1
        };
    }

    public void Serialize(BinaryWriter writer)
    {
        writer.Write(Text);
        writer.Write(Cost);
        writer.Write(InvokeTurn);
        for (int j = 0; j < Reputation.Length; j++)
        {
            writer.Write(Reputation[j]);
        }
    }

    public void Deserialize(BinaryReader reader)
    {
        Text = reader.ReadString();
        Cost = reader.ReadInt32();
        InvokeTurn = reader.ReadInt32();
        // Reading always allocates six reputation slots and fills them in index order.
        Reputation = new int[6];
        for (int j = 0; j < Reputation.Length; j++)
        {
            Reputation[j] =  reader.ReadInt32();
        }
    }
}
