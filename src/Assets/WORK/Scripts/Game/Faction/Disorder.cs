/*
 * Describes one unrest event (revolution, plot or attempt). Its fixed data comes from its type,
 * and its progress is kept in TurnsLeft and DisorderHappened. Only the type byte and those two
 * progress fields are saved, and loading and cloning rebuild everything else from the type through
 * CreateDisorder.
 */
using System.IO;

public class Disorder : ISerializable
{
    public enum Types : byte
    {
        Revolution,
        Plot,
        Attempt
    }

    public int Id;
    public string Name;
    public string KeyName;
	public Types Type;
    public Question Question;
    public Types? Aftermath;


    public int TurnsLeft;
    public bool DisorderHappened;
    public string SfxPath = string.Empty;

	public bool ManualTrigger;

	public Disorder(Types type)
	{
		Type = type;
        CreateDisorder();
	}

    public Disorder(BinaryReader reader)
    {
        Deserialize(reader);
    }

    /// <summary>
    /// Sets the defaults for each type. Fields a case does not touch keep their current values, so
    /// on a fresh object a revolution keeps an empty SfxPath and no Aftermath.
    /// </summary>
    void CreateDisorder() { 

	    switch (Type)
	    {
			case Types.Plot:
				Id = 2000;
                Name = LangLibrary.GetText("Action.Plot");
                KeyName = "Delation";
				Aftermath = Types.Revolution;
	            SfxPath = "Audio/SFX/event_conspiracy";
	            TurnsLeft = GameConst.DISORDER_TURNS;
				break;

	        case Types.Revolution:
				Id = 2002;
                Name = LangLibrary.GetText("Revolution.Title");
                KeyName = nameof(Types.Revolution);
	            TurnsLeft = GameConst.DISORDER_TURNS;
	            break;


	        case Types.Attempt:
				Id = 2001;
                Name = LangLibrary.GetText("Action.Attempt");
                KeyName = nameof(Types.Attempt);
	            SfxPath = "Audio/SFX/event_attempt";
	            TurnsLeft = 5;
                ManualTrigger = true;
                break;
		}

        DisorderHappened = false;
    }


    public void Serialize(BinaryWriter writer)
    {
        writer.Write((byte)Type);
        writer.Write(TurnsLeft);
        writer.Write(DisorderHappened);
    }

    public void Deserialize(BinaryReader reader)
    {
        Type = (Types)reader.ReadByte();
        // The defaults must be rebuilt before the saved counters are read, or CreateDisorder would
        // reset TurnsLeft to the starting value afterwards.
        CreateDisorder();
        TurnsLeft = reader.ReadInt32();
		DisorderHappened = reader.ReadBoolean();
    }

    public Disorder Clone()
	{
		return new Disorder(Type)
		{
			TurnsLeft = TurnsLeft,
			DisorderHappened = DisorderHappened,
		};
	}

}
