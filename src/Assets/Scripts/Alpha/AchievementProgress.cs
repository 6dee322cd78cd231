/*
 * Turns gameplay events into Alpha achievement updates, found in the game center by the id
 * uxAssembly maps from the enum, and zeroes the stored counts of one-session achievements.
 */
using ralnoBex.GameCenter;

public static class AchievementProgress
{    
    public static void IncreaseBy(Achievements achievement, int value=1)
    {
        var ach = uxGameCenter.Instance.Achievements.Find(uxAssembly.Instance.GetAchievementId(achievement)) as Alpha.Achievement;
        // An id with no match, or an entry of another achievement type, is skipped without error.
        if (ach != null)
            ach.Value += value;
    }

    public static void ResetSessionAchievements()
    {
        var achievements = uxGameCenter.Instance.Achievements;
        for (int i = 0; i < achievements.Count; i++)
        {            
            var ach = achievements[i] as Alpha.Achievement;
            if(ach != null && ach.OneSession)
                ach.Reset();
        }
    }
}
