/*
 * Holds one disaster's settings and runtime state, and writes four fields to a binary stream and
 * reads them back. Serialize and Deserialize must keep the same order: turns left, active flag,
 * safe zone, parameter.
 */
using System;
using System.IO;
using UnityEngine;

public class Disaster : ISerializable
{
    public enum Types
    {
        War,
        Cataclysm
    }

    public int Id;

    public string Name;

    public string KeyName;
    public int AvailableFromTurn;

    public Disaster.Types Type;

    public float ChanceToRoll;

    public float ChanceIncreasing;

    public float SafeZone;

    public int Spendings;

    public int FirstTurn;

    public int TurnsLeft;

    public short Parameter;

    private bool _isActive;
    
    public bool IsActive
    {
        get { return _isActive; }
        // Turning a disaster on stores the session's current turn as FirstTurn, and turning it off
        // resets FirstTurn to 0.
        set
        {
            _isActive = value;
            if (_isActive)
            {
                FirstTurn = GameSession.Current.Turns;
            }
            else
            {
                FirstTurn = 0;
            }
        }
    }

    public Disaster()
    {
    }

    public Disaster(BinaryReader reader)
    {
        Deserialize(reader);
    }

    public void Serialize(BinaryWriter writer)
    {
        writer.Write(TurnsLeft);
        writer.Write(IsActive);
        writer.Write(SafeZone);
        writer.Write(Parameter);
    }

    public void Deserialize(BinaryReader reader)
    {
        TurnsLeft = reader.ReadInt32();
        // Sets the backing field directly, so loading leaves FirstTurn unchanged, and FirstTurn
        // itself is not saved.
        _isActive = reader.ReadBoolean();
        SafeZone = reader.ReadSingle();
        Parameter = reader.ReadInt16();
    }
}
