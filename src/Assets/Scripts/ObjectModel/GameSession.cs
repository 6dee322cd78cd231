/*
 * Holds the state of one play session and persists it through Storage. The state includes money,
 * turns, fee, spending, factions, disasters, answered results and free-form StateValues. The
 * Money, Turns, Fee and MoneySpend setters raise game events or update achievement and lifetime
 * totals before storing the new value. GameSession.Current is the live session; Load fills a fresh
 * instance from the save file and then switches to the scene matching its restored State.
 * Serialize and Deserialize must read and write the same fields in the same order behind a version
 * tag. SerializableValue stores each StateValues entry with a type tag so it comes back as the
 * same type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using static Alpha.Player;
using UnityEngine;

/// <summary>
/// Represents session of the game.
/// </summary>
public class GameSession : ISerializable
{
	/// <summary>
	/// Written to the save as a single byte, so existing numbers must not change; MainMenu is 10
	/// and is the state of a new session.
	/// </summary>
	public enum States : byte
	{
		MainMenu = 10,
		Audience = 0,
		Question = 1,
		Report = 2,
		Result = 3,
		Passion = 4,
		War = 5,
		Cataclysm = 6,
		BrokersBoard = 7,
		WarVictory = 8,
        Statue = 9,
        Splash = 11,
	    Gallery =12,
	}

    public const string FILE_NAME = "session";

	private Factions _factions;
	private Disasters _disasters;
	/// <summary>
	/// A new session starts with STARTING_MONEY and turn 1; Deserialize overwrites both.
	/// </summary>
	private int _money = GameConst.STARTING_MONEY;
	private int _turns = 1;
    private int _fee;
    private int _moneySpend;
    public int PlotsCount;
	public int RedFactionsCount;
    public bool SecurityBought;
	public List<int> RemovedQuestions = new List<int>();
	public Faction LastAudienceFaction;
	public bool NeedToCheckEvents;
	public bool Defeated;
	public int PlannedQuestionId;
    public States State = States.MainMenu;

	public string Mark = "Result.Nothing";

	public GameSession()
	{
	}

	/// <summary>
	/// Reads a saved session straight from the stream; an unrecognised version leaves every field
	/// at its default.
	/// </summary>
	public GameSession(BinaryReader reader)
	{
		Deserialize(reader);
	}

	public List<AnswerResult> AnswerResults = new List<AnswerResult>();

	/// <summary>
	/// Created lazily so a session always has a Factions object; Deserialize replaces it with one
	/// read from the stream.
	/// </summary>
	public Factions Factions
	{
		get
		{
			if (_factions == null)
			{
				_factions = new Factions();
			}
			return _factions;
		}
		set { _factions = value; }
	}

	/// <summary>
	/// Gets the disasters.
	/// </summary>
	/// <value>The disasters.</value>
	public Disasters Disasters
	{
		get
		{
			if (_disasters == null)
			{
				_disasters = new Disasters();
			}
			return _disasters;
		}
		set { _disasters = value; }
	}

	/// <summary>
	/// Gets or sets the money of player. It's just number of sheets.
	/// </summary>
	/// <value>The money.</value>
	public int Money
	{
		get { return _money; }
		set
		{
            // The event is raised with the new value before the field is stored, so Money still
            // returns the old amount at the moment of the raise.
            Events.Instance.Raise(new MoneyChangedEvent(value));
            _money = value;
		}
	}

	/// <summary>
	/// Gets or sets the turns.
	/// </summary>
	/// <value>The turns.</value>
	public int Turns
	{
		get { return _turns; }
		set
		{
            // Same order as Money: the event first, then the field.
            Events.Instance.Raise(new TurnsChangedEvent(value));
            _turns = value;
		}
	}

    public int Fee
    {
        get { return _fee; }
        set
        {
            Events.Instance.Raise(new FeeChangedEvent(value));
            // Only a decrease counts as spending. The drop is added to this session's MoneySpend
            // and to the player's lifetime TotalMoneySpend, e.g. a fee going from 30 to 10 adds 20
            // to both, while a rise adds nothing.
            if (_fee > value)
            {
                int money = _fee - value;
                MoneySpend += money;
                RealPlayer.TotalMoneySpend += money;
            }
            _fee = value;
        }
    }

    /// <summary>
    /// Clears the fee without going through the setter, so no event is raised and nothing is
    /// counted as spent.
    /// </summary>
    public void ResetFee()
    {
        _fee = 0;
    }

    public int MoneySpend
    {
        get { return _moneySpend; }
        set
        {
            // Advances the BudgetMaster achievement by the change from the previous total, e.g.
            // 100 to 150 adds 50; Deserialize writes the field directly, so loading a save does
            // not count it again.
            AchievementProgress.IncreaseBy(Achievements.BudgetMaster, value - _moneySpend);
            _moneySpend= value;
        }
    }

    public Dictionary<string, SerializableValue> StateValues = new Dictionary<string, SerializableValue>();

	/// <summary>
	/// Stores or replaces the value for key; these entries are written at the end of every save.
	/// </summary>
	public void AddValue(string key, SerializableValue value)
	{
        if (StateValues.ContainsKey(key))
            StateValues[key] = value;
        else
            StateValues.Add(key, value);
	}

    /// <summary>
    /// Returns the time of the left coins bundle offer, if it <= 0 it means that offer's time is over
    /// </summary>
    /// <returns>The coins bundle sale time.</returns>
    public float GetCoinsBundleSaleTime()
    {
        // Returns the seconds from now until the offer timestamp, both in local time, floored at
        // 0. For example, a timestamp 90 s ahead gives 90 and one already past gives 0.
        float left = 0;
        DateTime nowTime = RealPlayer.SafeUtcNow.ToLocalTime();
        left = (float)RealPlayer.CoinsBundleOfferTimeStamp.Subtract(nowTime).TotalSeconds;
        if (left < 0)
            left = 0;
        return left;
    }

    /// <summary>
    /// Sets the offer timestamp to now, so GetCoinsBundleSaleTime returns 0 right afterwards.
    /// </summary>
    public void ResetCoinsBundleSaleTime()
    {
        RealPlayer.CoinsBundleOfferTimeStamp = RealPlayer.SafeUtcNow.ToLocalTime();
    }

    /// <summary>
    /// The live session read by the rest of the game; Load replaces it with a new instance.
    /// </summary>
    public static GameSession Current;

    public void Save()
	{
		Storage.Save(this, FILE_NAME);
	}

    /// <summary>
    /// Fills a new Current rather than this instance and returns true when a save file exists; with
    /// no file it switches to the main menu and returns false.
    /// </summary>
    public bool Load()
	{
		if (Storage.FileExists(FILE_NAME))
		{
			Current = new GameSession();
			Current.LoadFromSave();
            return true;
		}
		else
		{
			SceneTranslatorManager.Instance.SwitchScene("MainMenu", new LinearSceneTranslator(LinearSceneTranslator.Type.Left));
            return false;
		}
	}

	/// <summary>
	/// Runs on Current: loads the file into it and picks the scene from its restored State; if
	/// Storage.Load reports failure, the game is reset and the main menu shown.
	/// </summary>
	private void LoadFromSave()
	{
		bool result = Storage.Load(Current, FILE_NAME );
        if (result)
        {
            if (State == States.MainMenu)
            {
                SceneTranslatorManager.Instance.SwitchScene("MainMenu", new LinearSceneTranslator(LinearSceneTranslator.Type.Left));
            }
            else
            {
                SceneTranslatorManager.Instance.SwitchScene("Gameplay", new LinearSceneTranslator(LinearSceneTranslator.Type.Left));
            }
        }
        else
        {
            Debug.LogError("Backup corrupted to so we just loading the main menu. Sorry for that :(");
            Help.ResetGame(true);
            SceneTranslatorManager.Instance.SwitchScene("MainMenu", new LinearSceneTranslator(LinearSceneTranslator.Type.Left));
        }
	}

	#region Serializing

	public void Serialize(BinaryWriter writer)
	{
		// Version tag checked by Deserialize; every write below must keep the exact order in which
		// Deserialize reads.
		writer.Write("1.0");
        writer.Write((byte) State);
		writer.Write(_money);
		writer.Write(_turns);
        writer.Write(_fee);
        writer.Write(_moneySpend);
        writer.Write(PlotsCount);
        writer.Write(RedFactionsCount);
        writer.Write(SecurityBought);
		// The faction is stored by its Id, or -1 when there is none.
		if (LastAudienceFaction == null)
			writer.Write(-1);
		else
			writer.Write(LastAudienceFaction.Id);
		writer.Write(RemovedQuestions.Count);
		foreach (int id in RemovedQuestions)
		{
			writer.Write(id);
		}
		writer.Write(Mark);

		Factions.Serialize(writer);
		Disasters.Serialize(writer);
		writer.Write(Defeated);
		writer.Write(NeedToCheckEvents);
		writer.Write(PlannedQuestionId);
		writer.Write(AnswerResults.Count);
		for (int i = 0; i < AnswerResults.Count; i++)
		{
			AnswerResults[i].Serialize(writer);
		}
        // The gameplay root control saves its state through this session before StateValues is
        // written, so any entries it adds here become part of this save.
        if ((Gameplay.Instance != null) && (Gameplay.Instance.RootControl != null))
        {
            Gameplay.Instance.RootControl.SaveState(this);
        }

        // State values
        if (StateValues == null)
        {
            // A null dictionary is written as a count of 0 so the reader still finds a count.
            writer.Write(0);
        }
        else
        {
            writer.Write(StateValues.Count);
            foreach (var kp in StateValues)
            {
                writer.Write(kp.Key);
                kp.Value.Serialize(writer);
            }
        }
	}

	public void Deserialize(BinaryReader reader)
	{
		String version = reader.ReadString();
		if (version != "1.0")
			return;
        State = (States)reader.ReadByte();
        _money = reader.ReadInt32();
		_turns = reader.ReadInt32();
        _fee = reader.ReadInt32();
        _moneySpend = reader.ReadInt32();
        PlotsCount = reader.ReadInt32();
		RedFactionsCount = reader.ReadInt32();
        SecurityBought = reader.ReadBoolean();
		// The faction Id is read here but resolved only after Factions is rebuilt below; -1 leaves
		// LastAudienceFaction null.
		int id = reader.ReadInt32();
		// Entries are appended to the existing list, which is empty on a freshly constructed
		// session.
		for (int i = 0, length = reader.ReadInt32(); i < length; i++)
		{
			RemovedQuestions.Add(reader.ReadInt32());
		}
		Mark = reader.ReadString();

		_factions = new Factions(reader);
		_disasters = new Disasters(reader);
		if (id >= 0)
			LastAudienceFaction = Factions[id];
		Defeated = reader.ReadBoolean();
		NeedToCheckEvents = reader.ReadBoolean();
		PlannedQuestionId = reader.ReadInt32();
		for (int i = 0, length = reader.ReadInt32(); i < length; i++)
		{
			var res = new AnswerResult();
			res.Deserialize(reader);
			AnswerResults.Add(res);
		}
        int count = reader.ReadInt32();
        if (count > 0)
        {
            for (int i = 0; i < count; i++)
            {
                // Each key is followed by its tagged value; Dictionary.Add throws if a key appears
                // twice.
                StateValues.Add(reader.ReadString(), new SerializableValue(reader));
            }
        }
	}
	#endregion
}

/// <summary>
/// Wraps one primitive or Unity value together with a type tag so it is written and read back as
/// the same type; instances come only from the implicit conversions or from a stream.
/// </summary>
public class SerializableValue : ISerializable
{
    /// <summary>
    /// The tag is written as a byte equal to the member's position, so reordering or inserting
    /// members would make older saves read as the wrong type.
    /// </summary>
    private enum Types : byte
    {
        Float,
        String,
        Int32,
        Double,
        UInt32,
        Vector3,
        Vector2,
        Quaternion,
        Color,
        Boolean,
        Byte

    }

    private Types Type;
    public object Value;

    private SerializableValue(object value, Types type)
    {
        this.Type = type;
        this.Value = value;
    }

    public SerializableValue(BinaryReader reader)
    {
        Deserialize(reader);
    }

    #region ISerializable implementation

    public void Serialize(BinaryWriter writer)
    {
        // Tag first, then the payload; each unboxing cast needs the exact boxed type, which the
        // implicit conversions ensure by pairing every value with its tag. A tag without a case
        // writes only the tag.
        writer.Write((byte) Type);
        switch (Type)
        {
            case Types.Float:
                writer.Write((float) Value);
                break;
            case Types.String:
                writer.Write((string) Value);
                break;
            case Types.Int32:
                writer.Write((int) Value);
                break;
            case Types.UInt32:
                writer.Write((uint) Value);
                break;
            case Types.Double:
                writer.Write((double) Value);
                break;
            case Types.Vector2:
                Vector2 v2 = (Vector2) Value;
                writer.Write(v2.x);
                writer.Write(v2.y);
                break;
            case Types.Vector3:
                Vector3 v3 = (Vector3) Value;
                writer.Write(v3.x);
                writer.Write(v3.y);
                writer.Write(v3.z);
                break;
            case Types.Quaternion:
                Quaternion q = (Quaternion) Value;
                // Components go out in w, x, y, z order, matched by Deserialize.
                writer.Write(q.w);
                writer.Write(q.x);
                writer.Write(q.y);
                writer.Write(q.z);
                break;
            case Types.Color:
                Color c = (Color) Value;
                writer.Write(c.r);
                writer.Write(c.g);
                writer.Write(c.b);
                writer.Write(c.a);
                break;
            case Types.Boolean:
                writer.Write((bool) Value);
                break;
            case Types.Byte:
                writer.Write((byte) Value);
                break;
        }
    }

    public void Deserialize(BinaryReader reader)
    {
        // A tag without a case leaves Value unset.
        Type = (Types) reader.ReadByte();
        switch (Type)
        {
            case Types.Float:
                Value = reader.ReadSingle();
                break;
            case Types.String:
                Value = reader.ReadString();
                break;
            case Types.Int32:
                this.Value = reader.ReadInt32();
                break;
            case Types.UInt32:
                this.Value = reader.ReadUInt32();
                break;
            case Types.Double:
                this.Value = reader.ReadDouble();
                break;
            case Types.Vector2:
                Value = new Vector2
                {
                    x = reader.ReadSingle(),
                    y = reader.ReadSingle()
                };
                break;
            case Types.Vector3:
                this.Value = new Vector3
                {
                    x = reader.ReadSingle(),
                    y = reader.ReadSingle(),
                    z = reader.ReadSingle()
                };
                break;
            case Types.Quaternion:
                Value = new Quaternion
                {
                    w = reader.ReadSingle(),
                    x = reader.ReadSingle(),
                    y = reader.ReadSingle(),
                    z = reader.ReadSingle(),
                };
                break;
            case Types.Color:
                this.Value = new Color
                {
                    r = reader.ReadSingle(),
                    g = reader.ReadSingle(),
                    b = reader.ReadSingle(),
                    a = reader.ReadSingle()
                };
                break;
            case Types.Boolean:
                this.Value = reader.ReadBoolean();
                break;
            case Types.Byte:
                this.Value = reader.ReadByte();
                break;
        }
    }

    #endregion

    #region Implicit operators

    public static implicit operator SerializableValue(string value)
    {
        return new SerializableValue(value, Types.String);
    }

    public static implicit operator SerializableValue(float value)
    {
        return new SerializableValue(value, Types.Float);
    }

    public static implicit operator SerializableValue(int value)
    {
        return new SerializableValue(value, Types.Int32);
    }

    public static implicit operator SerializableValue(uint value)
    {
        return new SerializableValue(value, Types.UInt32);
    }

    public static implicit operator SerializableValue(double value)
    {
        return new SerializableValue(value, Types.Double);
    }

    public static implicit operator SerializableValue(Vector2 value)
    {
        return new SerializableValue(value, Types.Vector2);
    }

    public static implicit operator SerializableValue(Vector3 value)
    {
        return new SerializableValue(value, Types.Vector3);
    }

    public static implicit operator SerializableValue(Quaternion value)
    {
        return new SerializableValue(value, Types.Quaternion);
    }

    public static implicit operator SerializableValue(Color value)
    {
        return new SerializableValue(value, Types.Color);
    }

    public static implicit operator SerializableValue(bool value)
    {
        return new SerializableValue(value, Types.Boolean);
    }

    public static implicit operator SerializableValue(byte value)
    {
        return new SerializableValue(value, Types.Byte);
    }

    #endregion
}
