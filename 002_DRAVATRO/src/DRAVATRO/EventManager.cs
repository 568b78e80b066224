/*
 * Static event bus keyed by name (callers pass SomeClass.BaseMessage.X.ToString()). EventManager
 * carries events without an argument, EventManager<T> events with one argument of type T; each
 * keeps its own table, so the same name on two of them are two events. TriggerEvent calls the
 * listeners registered at the time of the call, in the order they were added, and does nothing for
 * a name nobody listens to. EventManagerInfos lists the registered events of every table for the
 * debug log.
 */
using System;
using System.Collections.Generic;
using System.Text;

public static class EventManager
{
    private static readonly Dictionary<string, Action> ms_Events = new Dictionary<string, Action>();

    static EventManager()
    {
        EventManagerInfos.Register("EventManager", ms_Events);
    }

    public static void StartListening(string i_EventName, Action i_Listener)
    {
        Action listeners;
        ms_Events.TryGetValue(i_EventName, out listeners);
        ms_Events[i_EventName] = listeners + i_Listener;
    }

    public static void StopListening(string i_EventName, Action i_Listener)
    {
        Action listeners;
        if (ms_Events.TryGetValue(i_EventName, out listeners))
        {
            listeners -= i_Listener;
            if (listeners == null)
            {
                ms_Events.Remove(i_EventName);
            }
            else
            {
                ms_Events[i_EventName] = listeners;
            }
        }
    }

    public static void TriggerEvent(string i_EventName)
    {
        Action listeners;
        if (ms_Events.TryGetValue(i_EventName, out listeners))
        {
            listeners();
        }
    }
}

public static class EventManager<T>
{
    private static readonly Dictionary<string, Action<T>> ms_Events = new Dictionary<string, Action<T>>();

    static EventManager()
    {
        EventManagerInfos.Register("EventManager<" + typeof(T).Name + ">", ms_Events);
    }

    public static void StartListening(string i_EventName, Action<T> i_Listener)
    {
        Action<T> listeners;
        ms_Events.TryGetValue(i_EventName, out listeners);
        ms_Events[i_EventName] = listeners + i_Listener;
    }

    public static void StopListening(string i_EventName, Action<T> i_Listener)
    {
        Action<T> listeners;
        if (ms_Events.TryGetValue(i_EventName, out listeners))
        {
            listeners -= i_Listener;
            if (listeners == null)
            {
                ms_Events.Remove(i_EventName);
            }
            else
            {
                ms_Events[i_EventName] = listeners;
            }
        }
    }

    public static void TriggerEvent(string i_EventName, T i_Argument)
    {
        Action<T> listeners;
        if (ms_Events.TryGetValue(i_EventName, out listeners))
        {
            listeners(i_Argument);
        }
    }
}

public static class EventManagerInfos
{
    private static readonly Dictionary<string, System.Collections.IDictionary> ms_Tables = new Dictionary<string, System.Collections.IDictionary>();

    /// <summary>
    /// Called once by each event table, the first time it is used.
    /// </summary>
    internal static void Register(string i_TableName, System.Collections.IDictionary i_Events)
    {
        ms_Tables[i_TableName] = i_Events;
    }

    /// <summary>
    /// One line per registered event: table, event name and listener count.
    /// </summary>
    public static string GetInfos()
    {
        StringBuilder infos = new StringBuilder();
        foreach (KeyValuePair<string, System.Collections.IDictionary> table in ms_Tables)
        {
            foreach (System.Collections.DictionaryEntry entry in table.Value)
            {
                infos.Append(table.Key).Append(' ').Append(entry.Key).Append(" : ")
                    .Append(((Delegate)entry.Value).GetInvocationList().Length).Append('\n');
            }
        }
        return infos.ToString();
    }
}
