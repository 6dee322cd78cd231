/*
 * Reads the question table from a binary TextAsset in Resources and keeps one shared copy, built
 * on the first read of Instance and reused after that.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class DataBase
{
	public const string NAME = "mymajestydb";
    public List<Question> Questions;


    static DataBase _instanceInternal = null;
    public static DataBase Instance
    {
        get
        {
            if (_instanceInternal == null)
            {
                _instanceInternal = Deserialize(NAME);
            }
            return _instanceInternal;
        }
    }

    public static DataBase Deserialize(string filename)
    {
        var data = new DataBase();
        using (var stream = new MemoryStream((Resources.Load(filename) as TextAsset).bytes))
        using (var reader = new BinaryReader(stream))
        {
            // Two leading integers are read and discarded so the reader sits at the start of the
            // question data.
            reader.ReadInt32();
            reader.ReadInt32();
            data.Questions = DatabaseDeserializer.DeserializeQuestions(reader);
        }
        return data;
    }

}
