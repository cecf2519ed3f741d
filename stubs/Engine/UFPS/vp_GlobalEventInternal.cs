// Stand-in for UFPS's vp_GlobalEventInternal, vp_GlobalCallback and vp_GlobalEventMode (plug-in stand-in; the parts src/vp_GlobalEvent.cs uses and does not hold).
using System;
using System.Collections;

/// <summary>A global event callback with no argument.</summary>
public delegate void vp_GlobalCallback();

/// <summary>A global event callback with one argument.</summary>
public delegate void vp_GlobalCallback<T>(T arg1);

/// <summary>A global event callback with two arguments.</summary>
public delegate void vp_GlobalCallback<T, U>(T arg1, U arg2);

/// <summary>A global event callback with three arguments.</summary>
public delegate void vp_GlobalCallback<T, U, V>(T arg1, U arg2, V arg3);

/// <summary>Whether sending a global event with no registered listener is an error.</summary>
public enum vp_GlobalEventMode
{
    /// <summary>A name with no listener is ignored.</summary>
    DONT_REQUIRE_LISTENER,
    /// <summary>A name with no listener throws ShowSendException's exception.</summary>
    REQUIRE_LISTENER
}

/// <summary>
/// The table shared by every vp_GlobalEvent arity and the exceptions it throws.
/// </summary>
public static class vp_GlobalEventInternal
{
    /// <summary>Event name -> list of callbacks (one list type per arity and argument types).</summary>
    public static Hashtable Callbacks = new Hashtable();

    /// <summary>The exception vp_GlobalEvent throws on Unregister of a name never registered.</summary>
    public static Exception ShowUnregisterException(string name)
    {
        return new InvalidOperationException(string.Format("vp_GlobalEvent: Attempting to Unregister the event '{0}' but it has not been registered.", name));
    }

    /// <summary>The exception vp_GlobalEvent throws on Send in REQUIRE_LISTENER mode with no listener.</summary>
    public static Exception ShowSendException(string name)
    {
        return new InvalidOperationException(string.Format("vp_GlobalEvent: Attempting to Send the event '{0}' but it has no registered listener.", name));
    }
}
