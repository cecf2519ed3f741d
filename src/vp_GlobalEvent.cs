using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Named callbacks with no argument. Each arity keeps its lists in the table taken from
/// vp_GlobalEventInternal.Callbacks, keyed by name.
/// </summary>
public static class vp_GlobalEvent
{
	private static Hashtable m_Callbacks = vp_GlobalEventInternal.Callbacks;


	/// <summary> 
	/// Registers a method which is to be called when a global event is sent
	/// with a given name
	/// </summary>
	public static void Register(string name, vp_GlobalCallback callback)
	{
		if (string.IsNullOrEmpty(name))
		{
			throw new ArgumentNullException("name");
		}
		if (callback == null)
		{
			throw new ArgumentNullException("callback");
		}

		// If the name already holds a list of another callback type in that table, this cast
		// throws InvalidCastException.
		List<vp_GlobalCallback> callbacks = (List<vp_GlobalCallback>)m_Callbacks[name];
		if (callbacks == null)
		{
			callbacks = new List<vp_GlobalCallback>();
			// The list is created on the first Register and never removed, not even when its last
			// callback is unregistered.
			m_Callbacks.Add(name, callbacks);
		}

		// There is no duplicate check: registering the same callback twice makes Send call it
		// twice.
		callbacks.Add(callback);
	}


	/// <summary> 
	/// Unregisters a method that was registered by Register.
	/// This MUST be called when an object is destroyed
	/// if it has registered any callbacks
	/// </summary>
	public static void Unregister(string name, vp_GlobalCallback callback)
	{
		if (string.IsNullOrEmpty(name))
		{
			throw new ArgumentNullException("name");
		}
		if (callback == null)
		{
			throw new ArgumentNullException("callback");
		}

		List<vp_GlobalCallback> callbacks = (List<vp_GlobalCallback>)m_Callbacks[name];
		if (callbacks != null)
		{
			// Removes one occurrence; a callback not in the list is ignored. An emptied list
			// stays, so Send in REQUIRE_LISTENER mode no longer throws for this name.
			callbacks.Remove(callback);
		}
		else
		{
			// Throws only for a name that was never registered in this table.
			throw vp_GlobalEventInternal.ShowUnregisterException(name);
		}
	}

	
	public static void Send(string name)
	{
		// Default mode: a name with no listeners is silently ignored.
		Send(name, vp_GlobalEventMode.DONT_REQUIRE_LISTENER);
	}
	
	
	/// <summary> 
	/// This will send a global event to all registered callbacks
	/// NOTE: any exceptions raised inside a global callback will propagate
	/// back up to the caller of this function!
	/// </summary>
	public static void Send(string name, vp_GlobalEventMode mode)
	{
		if (string.IsNullOrEmpty(name))
		{
			throw new ArgumentNullException("name");
		}

		List<vp_GlobalCallback> callbacks = (List<vp_GlobalCallback>)m_Callbacks[name];
		if (callbacks != null)
		{
			// Callbacks run in registration order, over a copy of the list: registering or
			// unregistering this name from inside a callback takes effect from the next Send.
			foreach (vp_GlobalCallback callback in callbacks.ToArray())
			{
				// An exception here skips the remaining callbacks.
				callback();
			}
		}
		else if (mode == vp_GlobalEventMode.REQUIRE_LISTENER)
		{
			throw vp_GlobalEventInternal.ShowSendException(name);
		}
	}

}

/// <summary>
/// Same rules as the version with no argument, with one argument passed to each callback.
/// </summary>
public static class vp_GlobalEvent<T>
{
	private static Hashtable m_Callbacks = vp_GlobalEventInternal.Callbacks;


	/// <summary> 
	/// Registers a method which is to be called when a global event is 
	/// sent with a given name
	/// </summary>
	public static void Register(string name, vp_GlobalCallback<T> callback)
	{
		if (string.IsNullOrEmpty(name))
		{
			throw new ArgumentNullException("name");
		}
		if (callback == null)
		{
			throw new ArgumentNullException("callback");
		}

		// Throws InvalidCastException if this name holds a list of a different callback type, such
		// as one registered with another argument type.
		List<vp_GlobalCallback<T>> callbacks = (List<vp_GlobalCallback<T>>)m_Callbacks[name];
		if (callbacks == null)
		{
			callbacks = new List<vp_GlobalCallback<T>>();
			m_Callbacks.Add(name, callbacks);
		}

		callbacks.Add(callback);
	}


	/// <summary> 
	/// Unregisters a method that was registered by Register.
	/// This MUST be called when an object is destroyed
	/// if it has registered any callbacks
	/// </summary>
	public static void Unregister(string name, vp_GlobalCallback<T> callback)
	{
		if (string.IsNullOrEmpty(name))
		{
			throw new ArgumentNullException("name");
		}
		if (callback == null)
		{
			throw new ArgumentNullException("callback");
		}

		List<vp_GlobalCallback<T>> callbacks = (List<vp_GlobalCallback<T>>)m_Callbacks[name];
		if (callbacks != null)
		{
			callbacks.Remove(callback);
		}
		else
		{
			throw vp_GlobalEventInternal.ShowUnregisterException(name);
		}
	}

	
	public static void Send(string name, T arg1)
	{
		Send(name, arg1, vp_GlobalEventMode.DONT_REQUIRE_LISTENER);
	}
	
	
	/// <summary> 
	/// This will send a global event to all registered callbacks
	/// NOTE: any exceptions raised inside a global callback will propagate
	/// back up to the caller of this function!
	/// </summary>
	public static void Send(string name, T arg1, vp_GlobalEventMode mode)
	{
		if (string.IsNullOrEmpty(name))
		{
			throw new ArgumentNullException("name");
		}
		// Null arguments are rejected even when no callback is registered. For non-nullable value
		// types this check never fires.
		if (arg1 == null)
		{
			throw new ArgumentNullException("arg1");
		}

		List<vp_GlobalCallback<T>> callbacks = (List<vp_GlobalCallback<T>>)m_Callbacks[name];
		if (callbacks != null)
		{
			foreach (vp_GlobalCallback<T> callback in callbacks.ToArray())
			{
				callback(arg1);
			}
		}
		else if (mode == vp_GlobalEventMode.REQUIRE_LISTENER)
		{
			throw vp_GlobalEventInternal.ShowSendException(name);
		}
	}

}

/// <summary>
/// Same rules, with two arguments; both are checked for null before any callback runs.
/// </summary>
public static class vp_GlobalEvent<T, U>
{
	private static Hashtable m_Callbacks = vp_GlobalEventInternal.Callbacks;


	/// <summary> 
	/// Registers a method which is to be called when a global event is 
	/// sent with a given name
	/// </summary>
	public static void Register(string name, vp_GlobalCallback<T,U> callback)
	{
		if (string.IsNullOrEmpty(name))
		{
			throw new ArgumentNullException("name");
		}
		if (callback == null)
		{
			throw new ArgumentNullException("callback");
		}

		List<vp_GlobalCallback<T,U>> callbacks = (List<vp_GlobalCallback<T,U>>)m_Callbacks[name];
		if (callbacks == null)
		{
			callbacks = new List<vp_GlobalCallback<T,U>>();
			m_Callbacks.Add(name, callbacks);
		}

		callbacks.Add(callback);
	}


	/// <summary> 
	/// Unregisters a method that was registered by Register.
	/// This MUST be called when an object is destroyed
	/// if it has registered any callbacks
	/// </summary>
	public static void Unregister(string name, vp_GlobalCallback<T,U> callback)
	{
		if (string.IsNullOrEmpty(name))
		{
			throw new ArgumentNullException("name");
		}
		if (callback == null)
		{
			throw new ArgumentNullException("callback");
		}

		List<vp_GlobalCallback<T,U>> callbacks = (List<vp_GlobalCallback<T,U>>)m_Callbacks[name];
		if (callbacks != null)
		{
			callbacks.Remove(callback);
		}
		else
		{
			throw vp_GlobalEventInternal.ShowUnregisterException(name);
		}
	}

	
	public static void Send(string name, T arg1, U arg2)
	{
		Send(name, arg1, arg2, vp_GlobalEventMode.DONT_REQUIRE_LISTENER);
	}
	
	
	/// <summary> 
	/// This will send a global event to all registered callbacks
	/// NOTE: any exceptions raised inside a global callback will propagate
	/// back up to the caller of this function!
	/// </summary>
	public static void Send(string name, T arg1, U arg2, vp_GlobalEventMode mode)
	{
		if (string.IsNullOrEmpty(name))
		{
			throw new ArgumentNullException("name");
		}
		if (arg1 == null)
		{
			throw new ArgumentNullException("arg1");
		}
		if (arg2 == null)
		{
			throw new ArgumentNullException("arg2");
		}

		List<vp_GlobalCallback<T,U>> callbacks = (List<vp_GlobalCallback<T,U>>)m_Callbacks[name];
		if (callbacks != null)
		{
			foreach (vp_GlobalCallback<T,U> callback in callbacks.ToArray())
			{
				callback(arg1, arg2);
			}
		}
		else if(mode == vp_GlobalEventMode.REQUIRE_LISTENER)
		{
			throw vp_GlobalEventInternal.ShowSendException(name);
		}
	}

}

/// <summary>
/// Same rules, with three arguments; all three must be non-null before any callback runs.
/// </summary>
public static class vp_GlobalEvent<T, U, V>
{
	private static Hashtable m_Callbacks = vp_GlobalEventInternal.Callbacks;


	/// <summary> 
	/// Registers a method which is to be called when a global event is 
	/// sent with a given name
	/// </summary>
	public static void Register(string name, vp_GlobalCallback<T, U, V> callback)
	{
		if (string.IsNullOrEmpty(name))
		{
			throw new ArgumentNullException("name");
		}
		if (callback == null)
		{
			throw new ArgumentNullException("callback");
		}

		List<vp_GlobalCallback<T, U, V>> callbacks = (List<vp_GlobalCallback<T, U, V>>)m_Callbacks[name];
		if (callbacks == null)
		{
			callbacks = new List<vp_GlobalCallback<T, U, V>>();
			m_Callbacks.Add(name, callbacks);
		}

		callbacks.Add(callback);
	}


	/// <summary> 
	/// Unregisters a method that was registered by Register.
	/// This MUST be called when an object is destroyed
	/// if it has registered any callbacks
	/// </summary>
	public static void Unregister(string name, vp_GlobalCallback<T, U, V> callback)
	{
		if (string.IsNullOrEmpty(name))
		{
			throw new ArgumentNullException("name");
		}
		if (callback == null)
		{
			throw new ArgumentNullException("callback");
		}

		List<vp_GlobalCallback<T, U, V>> callbacks = (List<vp_GlobalCallback<T, U, V>>)m_Callbacks[name];
		if (callbacks != null)
		{
			callbacks.Remove(callback);
		}
		else
		{
			throw vp_GlobalEventInternal.ShowUnregisterException(name);
		}
	}


	public static void Send(string name, T arg1, U arg2, V arg3)
	{
		Send(name, arg1, arg2, arg3, vp_GlobalEventMode.DONT_REQUIRE_LISTENER);
	}


	/// <summary> 
	/// This will send a global event to all registered callbacks
	/// NOTE: any exceptions raised inside a global callback will propagate
	/// back up to the caller of this function!
	/// </summary>
	public static void Send(string name, T arg1, U arg2, V arg3, vp_GlobalEventMode mode)
	{
		if (string.IsNullOrEmpty(name))
		{
			throw new ArgumentNullException("name");
		}
		if (arg1 == null)
		{
			throw new ArgumentNullException("arg1");
		}
		if (arg2 == null)
		{
			throw new ArgumentNullException("arg2");
		}
		if (arg3 == null)
		{
			throw new ArgumentNullException("arg3");
		}

		List<vp_GlobalCallback<T, U, V>> callbacks = (List<vp_GlobalCallback<T, U, V>>)m_Callbacks[name];
		if (callbacks != null)
		{
			foreach (vp_GlobalCallback<T, U, V> callback in callbacks.ToArray())
			{
				callback(arg1, arg2, arg3);
			}
		}
		else if (mode == vp_GlobalEventMode.REQUIRE_LISTENER)
		{
			throw vp_GlobalEventInternal.ShowSendException(name);
		}
	}

}
