/// <summary>
/// Empty base type for events, which Events dispatches by each instance's concrete type.
/// </summary>
public class GameEvent
{
}
