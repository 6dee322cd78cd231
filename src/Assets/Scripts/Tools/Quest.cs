using System;

// One of the quests in Quests.All. Key is the localisation key of its text ("{0}" = TargetValue).
// Preset records where progress starts (when the quest is drawn, and each new game for a OneSession quest);
// Target measures progress into QuestManager.CurrentValue and calls CompleteQuest once the target is reached.
public class Quest
{
    public int Id;
    public int Reward;
    public string Key;
    public int TargetValue;
    public bool OneSession;
    public Action Preset;
    public Action Target;

    // Progress counts from the given value of a counter.
    public static void StdPreset(int startingValue)
    {
        QuestManager manager = QuestManager.Instance;
        manager.StartingValue = startingValue;
        manager.CurrentValue = startingValue;
        manager.TargetValue = startingValue + manager.CurrentQuest.TargetValue;
    }

    public static void StdTarget(int currentValue)
    {
        QuestManager manager = QuestManager.Instance;
        manager.CurrentValue = currentValue;
        if (manager.CurrentValue >= manager.TargetValue)
            manager.CompleteQuest();
    }
}
