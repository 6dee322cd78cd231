using System.IO;

// The game's own binary persistence (not System.Runtime.Serialization's).
public interface ISerializable
{
    void Serialize(BinaryWriter writer);
    void Deserialize(BinaryReader reader);
}
