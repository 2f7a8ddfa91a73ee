/*
 * Static event bus mapping each GameEvent to a UnityEvent held by the one EventManager found in
 * the scene. The instance is found on first access, which also creates its dictionary.
 * StartListening adds an event entry on the first subscription, and TriggerEvent invokes that
 * event's listeners and ignores events that have none.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;


public class EventManager : MonoBehaviour
{
	private Dictionary <GameEvent, UnityEvent> eventDictionary;
 
	private static EventManager eventManager;
 
	public static EventManager instance
	{
		get
		{
			if (!eventManager)
			{
				eventManager = FindObjectOfType (typeof (EventManager)) as EventManager;
 
				if (!eventManager)
				{
					// When no EventManager exists, the error is logged and instance returns null.
					Debug.LogError ("There needs to be one active EventManger script on a GameObject in your scene.");
				}
				else
				{
					eventManager.Init (); 
				}
			}
 
			return eventManager;
		}
	}
 
	void Init ()
	{
		if (eventDictionary ==  null)
		{
			eventDictionary = new Dictionary<GameEvent, UnityEvent>();
		}
	}
 
	public static void StartListening (GameEvent eventType, UnityAction listener)
	{
		UnityEvent thisEvent = null;
		if (instance.eventDictionary.TryGetValue (eventType, out thisEvent))
		{
			thisEvent.AddListener (listener);
		} 
		else
		{
			thisEvent = new UnityEvent ();
			thisEvent.AddListener (listener);
			instance.eventDictionary.Add (eventType, thisEvent);
		}
	}
 
	public static void StopListening (GameEvent eventType, UnityAction listener)
	{
		// Returns before any scene search when no instance has been cached yet.
		if (eventManager == null) return;
		UnityEvent thisEvent = null;
		if (instance.eventDictionary.TryGetValue (eventType, out thisEvent))
		{
			thisEvent.RemoveListener (listener);
		}
	}
 
	public static void TriggerEvent (GameEvent eventType)
	{
		UnityEvent thisEvent = null;
		if (instance.eventDictionary.TryGetValue (eventType, out thisEvent))
		{
			// Listeners run synchronously inside this call.
			thisEvent.Invoke ();
		}
	}
}
