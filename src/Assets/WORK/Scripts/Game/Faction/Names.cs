// Faction ids: the index into Factions and into every reputation array, and the database's FactionId.
public enum Names
{
    Clergy = 0,
    Army = 1,
    People = 2,
    Elite = 3,
    Sages = 4,
    Rascals = 5
}
