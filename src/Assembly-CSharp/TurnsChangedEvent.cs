/*
 * Game event carrying a turn count, set through its constructor.
 */
using UnityEngine;

public class TurnsChangedEvent : GameEvent
{
	public int Turns;

	public TurnsChangedEvent(int turns)
	{
		Turns = turns;
	}
}
