/*
 * Holds one log string that a binary writer stores, and a binary reader restores, as a single
 * length-prefixed string.
 */
using static Alpha.Player;
using System.IO;
using UnityEngine;

/// <summary>
/// Used for save "crash results".
/// </summary>
public class TestLog : ISerializable
{
    public const string NAME = "TestLog";
    public string Log;


    public void Deserialize(BinaryReader reader)
    {
        Log = reader.ReadString();
    }

    public void Serialize(BinaryWriter writer)
    {
        writer.Write(Log);
    }

}
