/*
 * Event carrying an integer Fee, delivered to listeners registered for this exact type.
 */
using UnityEngine;

public class FeeChangedEvent : GameEvent
{
	public int Fee;

	public FeeChangedEvent(int fee)
	{
		Fee = fee;
	}
}
