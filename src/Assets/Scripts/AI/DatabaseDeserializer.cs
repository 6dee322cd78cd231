/*
 * Reads a binary question database into Question objects in the exact order it was written: a
 * count, then for each question its scalar fields and two answers, each answer with a nested
 * result. All helpers share one BinaryReader and each read advances it. The order of reads inside
 * every object initializer is therefore the format itself, and moving one read shifts every later
 * value.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public static class DatabaseDeserializer
{
    public static List<Question> DeserializeQuestions(BinaryReader reader)
    {
        // The leading Int32 gives how many questions follow; zero or a negative count makes the
        // loop run no times and returns an empty list.
        int count = reader.ReadInt32();

        List<Question> questions = new List<Question>();

        for (int i = 0; i < count; i++)
            questions.Add(DeserializeQuestion(reader));

        return questions;
    }

    private static Question DeserializeQuestion(BinaryReader reader)
    {
        return new Question {
            Id = reader.ReadInt32(),
            Text = reader.ReadString(),
            FactionId = reader.ReadInt32(),
            Type = (Question.Types)reader.ReadInt32(),
            Positive = DeserializeAnswer(reader),
            Negative = DeserializeAnswer(reader),
            Hidden = reader.ReadBoolean(),
            PersonId = reader.ReadInt32()
        };
    }

    /// <summary>
    /// Reputation always takes exactly six Int32 values, so the array length comes from the format
    /// and not from the data.
    /// </summary>
    private static Answer DeserializeAnswer(BinaryReader reader)
    {
        return new Answer {
            Text = reader.ReadString(),
            Mark = reader.ReadString(),
            Cost = reader.ReadInt32(),
            Reputation = new int[] {
                reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(),
                reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32()
            },
            NextQuestionId = reader.ReadInt32(),
            NextQuestionChance = reader.ReadSingle(),
            FunText = reader.ReadString(),
            Result = DeserializeResult(reader)
        };
    }

    private static AnswerResult DeserializeResult(BinaryReader reader)
    {
        // Chance is clamped to 0..1, so -0.5 is treated as 0 and 1.7 as 1 before the zero check
        // below.
        float chance = reader.ReadSingle();

        if (chance < 0) chance = 0;
        if (chance > 1) chance = 1;

        // Not a plot
        if (chance == 0)
        {
            // The unused block must still be consumed: one string plus nine Int32 values, matching
            // the Cost, MinStep, MaxStep and six reputation reads below, so the next answer starts
            // at the right offset.
            reader.ReadString(); // Text
            for (int i = 0; i < 9; i++) // Cost, Steps and reputation changes
                reader.ReadInt32();

            return AnswerResult.Empty;
        }

        return new AnswerResult {
            Chance = chance,
            Text = reader.ReadString(),
            Cost = reader.ReadInt32(),
            MinStep = reader.ReadInt32(),
            MaxStep = reader.ReadInt32(),
            Reputation = new int[] {
                reader.ReadInt32(),
                reader.ReadInt32(),
                reader.ReadInt32(),
                reader.ReadInt32(),
                reader.ReadInt32(),
                reader.ReadInt32()
            }
        };
    }
}
