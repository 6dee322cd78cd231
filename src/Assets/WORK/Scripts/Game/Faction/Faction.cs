/*
 * Holds one faction's reputation, jail state, warnings and disorder, and serves its common and
 * plot questions from the shared question table. Reputation writes pass through a clamp that reads
 * the current session. Question lists are cached and rebuilt when empty. Serialize and Deserialize
 * share one field order.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alpha;
using static Alpha.Player;

public class Faction : ISerializable
{
    public int Id;
    public string Name;
    public string KeyName;

    public int Reputation
    {
        get { return _reputation; }
        set
        {
            // Checks run in order: below 0 gives 0, above REPUTATION_MAX_TWICE (20) gives 20, the
            // Army during war is capped at 10, and a jailed faction keeps its old value. So with
            // Jailed 4, setting 15 leaves it unchanged, but setting -3 still gives 0.
            _reputation =
                value < 0 ? 0 :
                value > GameConst.REPUTATION_MAX_TWICE ? GameConst.REPUTATION_MAX_TWICE :
                GameSession.Current.Disasters.War.IsActive && Id == (int)Names.Army && value > 10 ? 10 :
                Jailed > 0 ? _reputation :
                value;
        }
    }

	int _reputation;

	List<Question> _questions;
    public List<Question> Questions
	{
		get
		{
            if (_questions == null || _questions.Count == 0)
			{
				_questions = DataBase.Instance.Questions.Where(q => q.FactionId == Id && q.Type == Question.Types.Common && !q.Hidden).ToList();
				// Removed ids that belong to this faction's questions are excluded here and then
				// dropped from the session list, so each is consumed by a single rebuild.
				int[] ids = GameSession.Current.RemovedQuestions.Join(_questions, i => i, q => q.Id, (i, q) => i).ToArray(); //Множество ids всех вопросов из _questions
				_questions = _questions.Where(q => !ids.Contains(q.Id)).ToList();
				GameSession.Current.RemovedQuestions = GameSession.Current.RemovedQuestions.Where(i => !ids.Contains(i)).ToList();
			}

			return _questions;
		}
	}

	List<Question> _plotQuestions;
    public List<Question> PlotQuestions
	{
		get
		{
			if (_plotQuestions == null || _plotQuestions.Count == 0)
			{
				_plotQuestions = DataBase.Instance.Questions.Where(q => q.FactionId == Id && q.Type == Question.Types.Plot).ToList();
				int[] ids = GameSession.Current.RemovedQuestions.Join(_plotQuestions, i => i, q => q.Id, (i, q) => i).ToArray();
				_plotQuestions = _plotQuestions.Where(q => !ids.Contains(q.Id)).ToList();
				GameSession.Current.RemovedQuestions = GameSession.Current.RemovedQuestions.Where(i => !ids.Contains(i)).ToList();
			}

			return _plotQuestions;
		}
	}

	public int Jailed;
    public int JailedCounter;
    public Disorder ActiveDisorder;

    public int Warnings
    {
        get { return _warnings; }
        set
        {
            _warnings = value;

            // Only reaching exactly REPUTATION_WARNING_LEVEL through this setter counts toward the
            // achievement; Deserialize writes the field directly and skips it.
            if (_warnings == GameConst.REPUTATION_WARNING_LEVEL)
                AchievementProgress.IncreaseBy(Achievements.Traitor, 1);
        }
    }
    int _warnings;

    public int PopularPassion;

    public string SfxPath = string.Empty;

	public Faction()
	{
        // Runs while Jailed is still 0, so the jail check does not block it; the setter reads
        // GameSession.Current, so a session must exist.
        Reputation = GameConst.STARTING_REPUTATION;

        Jailed = -1;
        JailedCounter = 0;
        _warnings = 0;
        PopularPassion = 0;
    }

    public Faction(BinaryReader reader)
    {
        Deserialize(reader);
    }

    public void SetJailed()
    {
        // Set before Jailed changes, so it is only held back if the faction was already jailed.
        Reputation = GameConst.JAILED_REPUTATION;//Устанавливаем репутацию 5
        Jailed = 4;//Заготовка темницы
        ActiveDisorder = null;//Конец заговору
        JailedCounter++;
        RealPlayer.TotalJails++;//Увеличиваем количество посаженных (посадить, а не арестовать, мы хотим сказать)
        AchievementProgress.IncreaseBy(Achievements.Punisher, 1);//Инкремируем число расстрелов

	    if (GameSession.Current.LastAudienceFaction == this)
			    GameSession.Current.LastAudienceFaction = null;
    }

    public void ResetQuestions()
    {
        // Emptying the cache makes the next Questions read rebuild it from the table.
        _questions.Clear();
	}


	public void Serialize(BinaryWriter writer)
    {
        writer.Write(Reputation);
        writer.Write(Jailed);
        writer.Write(JailedCounter);
        writer.Write(_warnings);
        writer.Write(PopularPassion);

		if (ActiveDisorder != null)
        {
            writer.Write(true);
            ActiveDisorder.Serialize(writer);
        }
        else
            writer.Write(false);
    }

    public void Deserialize(BinaryReader reader)
    {
        // Read in the same order Serialize writes; the trailing boolean tells whether a disorder
        // record follows.
        Reputation = reader.ReadInt32();
        Jailed = reader.ReadInt32();
        JailedCounter = reader.ReadInt32();
        _warnings = reader.ReadInt32();
        PopularPassion = reader.ReadInt32();

		if (reader.ReadBoolean())
            ActiveDisorder = new Disorder(reader);
    }
}
