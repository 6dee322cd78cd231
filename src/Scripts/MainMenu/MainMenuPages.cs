/// <summary>
/// Names the main menu's four pages: general, achievements, statistics and options.
/// </summary>
public enum MainMenuPages
{
    General,
    Achievements,
    Statistic,
    Options
}
