using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Static event bus keyed by event name; Init must run before any other call, since listeners
/// starts null.
/// </summary>
public class Events {
	private class EventData {
		public object key;
		public object listener;
		
		public EventData(object key, object listener){
			this.key = key;
			this.listener = listener;
		}
	}
	
	//Collection of all Listeners to this event
	//Stored by the event name
	private static Dictionary<string, List<EventData>> listeners;

	public static bool initialized = false;
	
	public static void Init(){
		if(!initialized){
			listeners = new Dictionary<string, List<EventData>>();
			initialized = true;
		}
	}
	
	public static void Listen(string eventName, System.Action listener){
		AddListener(eventName, null, listener);
	}
	
	/// <summary>
	/// The key groups listeners so Clear(key) can remove them together.
	/// </summary>
	public static void Listen(string eventName, object key, System.Action listener){
		AddListener(eventName, key, listener);
	}
	
	public static void Listen<T>(string eventName, System.Action<T> listener) {
		AddListener(eventName, null, listener);
	}
	
	public static void Listen<T>(string eventName, object key, System.Action<T> listener) {
		AddListener(eventName, key, listener);
	}
	
	private static void AddListener(string eventName, object key, object listener){
		if (!listeners.ContainsKey(eventName)) {
			listeners.Add(eventName, new List<EventData>());
		}
		
		listeners[eventName].Add(new EventData(key, listener));
	}

	//Broadcast the event to listeners with this name
	public static void Broadcast(string eventName){
		//Does this event exist?
		if (listeners.ContainsKey (eventName)) {
			//Store a local reference to all the listeners
			List<EventData> events = listeners[eventName];

			//Go through each event listener
			for(var i = 0; i < events.Count; i++)  
			{
				//Retrieve only the object, discard the key
				var listener = events[i].listener;  
				
				// Listeners that take an argument are skipped when broadcasting without a value.
				if(listener is System.Action){
					((System.Action)(listener))();
				}
			}
		}
	}
	
	/// <summary>
	/// Listeners expecting no argument are still called, dropping the value; mismatched typed
	/// listeners only log a warning.
	/// </summary>
	public static void Broadcast<T>(string eventName, T value){
		if (listeners.ContainsKey (eventName)) {
			//Store a local reference to all the listeners
			List<EventData> events = listeners[eventName];
			
			//Go through each event listener
			for(var i = 0; i < events.Count; i++)  
			{
				//Retrieve only the object, discard the key
				var listener = events[i].listener;  
				
				//Find out if we can parse this object to the correct type
				if(listener is System.Action<T>){
					//Broadcast the new event
					((System.Action<T>)(listener))(value);
				} else if(listener is System.Action){
					((System.Action)(listener))();
				} else {
					UnityEngine.Debug.Log("Warning: Listener doesn't match broadcast type: " + typeof(T) + " was type: " + listener.GetType());
				}
			}
		}
	}
	
	//Remove all references to a specific object
	public static void Clear(object key){
		foreach(var pair in listeners){
			var events = pair.Value;
			// Walks backwards so removing an entry does not skip the next one.
			for(var i = events.Count - 1; i >= 0; i--){
				// Compares by reference; listeners added with a null key match Clear(null).
				if(events[i].key == key){
					events.RemoveAt(i);
				}
			}	
		}	
	}
	
	//Remove all the specified events
	public static void Clear(params string[] eventNames){
		// No names clears every event; named events keep their entry with an empty list.
		if(eventNames == null || eventNames.Length == 0){
			listeners.Clear();
		}else{
			for(var i = 0;  i < eventNames.Length; ++i){
				var eventName = eventNames[i];
				if(listeners.ContainsKey(eventName)){
					listeners[eventName].Clear();
				}
			}
		}
	}
}
