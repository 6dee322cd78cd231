/*
 * Keeps the game's two disasters, war and cataclysm, each built lazily with its default settings
 * and reachable by name or by index (0 for war, 1 for cataclysm). Initialize fills the index array
 * through the lazy getters, so both disasters exist once either constructor finishes. Completing
 * an event swaps in a fresh default disaster that has a safe zone. Saving writes war then
 * cataclysm, and loading must read them in the same order into the defaults already built.
 */
using System;
using System.IO;

public class Disasters : ISerializable
{
    Disaster[] _all;

    Disaster _war;
    Disaster _cataclysm;

    public Disasters() {
        Initialize(); }

    public Disasters(BinaryReader reader) {
        Initialize();
        Deserialize(reader);
    }

    public void Initialize()
    {
        _all = new Disaster[]
        {
            War,
            Cataclysm
        };
    }

    public int Length => _all.Length;
    public Disaster this[int i] => _all[i];

    public Disaster War
    {
        get
        {
            if (_war == null)
            {
                // War defaults start at turn 25 with a roll chance of 2 / 100.0f = 0.02, rising by
                // 0.01. The float operand matters, because 2 / 100 with integers alone is 0.
                _war = new Disaster
                {
                    Id = 1000,
                    Type = Disaster.Types.War,
                    Name = LangLibrary.GetText("Actions.War"),
                    KeyName = Disaster.Types.War.ToString(),
                    AvailableFromTurn = 25,
                    ChanceToRoll = 2 / 100.0f,
                    ChanceIncreasing = 1 / 100.0f,
                    Spendings = 200000
                };
            }
            return _war;
        }

        set { _war = value; }
    }
    public Disaster Cataclysm
    {
        get
        {
            if (_cataclysm == null)
            {
                _cataclysm = new Disaster
                {
                    Id = 1001,
                    Type = Disaster.Types.Cataclysm,
                    Name = LangLibrary.GetText("Actions.Cataclysm"),
                    KeyName = Disaster.Types.Cataclysm.ToString(),
                    AvailableFromTurn = 15,
                    ChanceToRoll = 3 / 100.0f,
                    ChanceIncreasing = 1 / 100.0f,
                    TurnsLeft = 5
                };
            }
            return _cataclysm;
        }

        set { _cataclysm = value; }
    }


    public void CompleteEvent(Disaster.Types type)
    {
        switch (type)
        {
            case Disaster.Types.War:
                // Clearing the field makes the getter build a new war with default values, which
                // replaces slot 0 and starts with the events safe zone.
                _war = null;
                _all[0] = War;
                _all[0].SafeZone = GameConst.EVENTS_SAFE_ZONE;
                break;
            case Disaster.Types.Cataclysm:
                _cataclysm = null;
				_all[1] = Cataclysm;
                _all[1].SafeZone = GameConst.EVENTS_SAFE_ZONE;
                break;
        }
    }

    public void Serialize(BinaryWriter writer)
    {
        War.Serialize(writer);
        Cataclysm.Serialize(writer);
    }

    public void Deserialize(BinaryReader reader)
    {
        War.Deserialize(reader);
        Cataclysm.Deserialize(reader);
    }
}
