/*
 * Type-keyed event bus shared through a lazily created singleton. Each typed listener is wrapped
 * in a non-generic delegate that casts the event back to T, and the wrappers for one event type
 * are combined into a single multicast delegate. delegateLookup maps each caller delegate to its
 * wrapper, which RemoveListener uses to find it. Raise looks up only the event's exact runtime
 * type, so listeners registered for a base class never receive subclass events.
 */
using System;
using System.Collections.Generic;

public class Events
{
	public delegate void EventDelegate<T>(T e) where T : GameEvent;

	private delegate void EventDelegate(GameEvent e);

	private Dictionary<Type, EventDelegate> delegates = new Dictionary<Type, EventDelegate>();

	private Dictionary<Delegate, EventDelegate> delegateLookup = new Dictionary<Delegate, EventDelegate>();

	private static Events _instanceInternal = null;

	public static Events Instance
	{
		get
		{
			if (_instanceInternal == null)
			{
				_instanceInternal = new Events();
			}
			return _instanceInternal;
		}
	}

	public void AddListener<T>(EventDelegate<T> del) where T : GameEvent
	{
		// A delegate that is already registered is ignored, so it runs once per Raise.
		if (!delegateLookup.ContainsKey(del))
		{
			EventDelegate wrapper = delegate(GameEvent e)
			{
				del((T)e);
			};
			delegateLookup[del] = wrapper;
			EventDelegate existing;
			if (delegates.TryGetValue(typeof(T), out existing))
			{
				delegates[typeof(T)] = (EventDelegate)Delegate.Combine(existing, wrapper);
			}
			else
			{
				delegates[typeof(T)] = wrapper;
			}
		}
	}

	public void RemoveListener<T>(EventDelegate<T> del) where T : GameEvent
	{
		EventDelegate wrapper;
		if (!delegateLookup.TryGetValue(del, out wrapper))
		{
			return;
		}
		EventDelegate existing;
		if (delegates.TryGetValue(typeof(T), out existing))
		{
			existing = (EventDelegate)Delegate.Remove(existing, wrapper);
			// Delegate.Remove returns null once the last wrapper is gone, and then the type key is
			// dropped.
			if (existing == null)
			{
				delegates.Remove(typeof(T));
			}
			else
			{
				delegates[typeof(T)] = existing;
			}
		}
		delegateLookup.Remove(del);
	}

	public void Raise(GameEvent e)
	{
		EventDelegate handler;
		if (delegates.TryGetValue(e.GetType(), out handler))
		{
			handler(e);
		}
	}
}
