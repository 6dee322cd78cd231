/*
 * Game event carrying a money amount, set through its constructor.
 */
using UnityEngine;

public class MoneyChangedEvent : GameEvent
{
	public int Money;

	public MoneyChangedEvent(int money)
	{
		Money = money;
	}
}
