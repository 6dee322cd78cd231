/*
 * Game event carrying a count of remaining seconds, set through its constructor.
 */
using UnityEngine;

public class TimerWarningEvent : GameEvent
{
	public int SecondsLeft;

	public TimerWarningEvent(int secondsLeft)
	{
		SecondsLeft = secondsLeft;
	}
}
