using System;
using Alpha;

// The player's current quest. A quest is drawn from Quests.All once Player.NextQuestTime has passed; it then has
// until the next NextQuestTime to be completed, or it is replaced. Completing it pays Reward star coins and
// starts the wait for the next one. Progress is kept in the player's DataRoot ("Quest.*").
public class QuestManager
{
    public static readonly TimeSpan QUEST_TIME = TimeSpan.FromHours(24);
    public static readonly TimeSpan WAIT_TIME = TimeSpan.FromHours(8);

    static QuestManager _instance;
    public static QuestManager Instance
    {
        get
        {
            if (_instance == null || _instance._player != Player.RealPlayer)
                _instance = new QuestManager(Player.RealPlayer);
            return _instance;
        }
    }

    readonly Player _player;
    bool _completed;

    public Quest CurrentQuest { get; set; }
    public int CurrentValue { get; set; }
    public int StartingValue { get; set; }
    public int TargetValue { get; set; }
    public bool QuestCompleted { get; set; }
    public bool NewQuestCreated { get; set; }

    QuestManager(Player player)
    {
        _player = player;
        DataTreeNode data = player.DataRoot;
        int id = data.GetInt32("Quest.Id", -1);
        CurrentQuest = Array.Find(Quests.All, q => q.Id == id);
        if (CurrentQuest == null)
            return;
        CurrentValue = data.GetInt32("Quest.CurrentValue");
        StartingValue = data.GetInt32("Quest.StartingValue");
        TargetValue = data.GetInt32("Quest.TargetValue");
    }

    public TimeSpan TimeLeft
    {
        get
        {
            TimeSpan left = _player.NextQuestTime - _player.SafeUtcNow;
            return left > TimeSpan.Zero ? left : TimeSpan.Zero;
        }
    }

    // Draws a new quest when its time has come (the quests measure the current game, so one must exist).
    public void Update()
    {
        if (GameSession.Current == null || _player.SafeUtcNow < _player.NextQuestTime)
            return;

        Quest next;
        do
            next = Quests.All[UnityEngine.Random.Range(0, Quests.All.Length)];
        while (next == CurrentQuest);

        CurrentQuest = next;
        _completed = false;
        QuestCompleted = false;
        CurrentValue = StartingValue = TargetValue = 0;
        next.Preset();
        _player.NextQuestTime = _player.SafeUtcNow + QUEST_TIME;
        NewQuestCreated = true;
    }

    // At the start of a game: a OneSession quest starts its count again in a new game.
    public void RefreshQuest()
    {
        Update();
        if (CurrentQuest != null && !_completed && CurrentQuest.OneSession &&
            GameSession.Current.State == GameSession.States.MainMenu)
            CurrentQuest.Preset();
    }

    public void CheckQuest()
    {
        Update();
        if (CurrentQuest != null && !_completed)
            CurrentQuest.Target();
    }

    public void CompleteQuest()
    {
        if (CurrentQuest == null || _completed)
            return;

        _completed = true;
        QuestCompleted = true;
        _player.StarCoins += CurrentQuest.Reward;
        _player.NextQuestTime = _player.SafeUtcNow + WAIT_TIME;
    }

    public void SaveProgress()
    {
        DataTreeNode data = _player.DataRoot;
        data.SetInt32("Quest.Id", CurrentQuest == null || _completed ? -1 : CurrentQuest.Id);
        data.SetInt32("Quest.CurrentValue", CurrentValue);
        data.SetInt32("Quest.StartingValue", StartingValue);
        data.SetInt32("Quest.TargetValue", TargetValue);
    }
}
