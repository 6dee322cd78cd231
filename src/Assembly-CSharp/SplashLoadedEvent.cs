/*
 * Game event subclass with no fields; only its type distinguishes it.
 */
using UnityEngine;

public class SplashLoadedEvent : GameEvent
{
}
