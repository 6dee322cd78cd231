/*
 * Event carrying one integer, Left, delivered to listeners by its exact type.
 */
using UnityEngine;

public class ConsulChangedEvent : GameEvent
{
	public int Left;

	public ConsulChangedEvent(int left)
	{
		Left = left;
	}
}
