/*
 * Routes each dispatched event, by its exact runtime type, to the listeners subscribed to that
 * type, optionally only when it comes from one GameObject. All subscriptions live in one
 * dictionary from event type to list, shared by every caller of the singleton. Dispatch walks a
 * snapshot of the list, drops listeners that Unity has destroyed, applies the source filter, then
 * finds the handler by reflection and invokes it synchronously. Listeners such as RaceInfo
 * subscribe in Awake and unsubscribe in OnDestroy, and must declare a matching On-method or they
 * hear nothing.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

/// <summary>
/// The game's event bus. A listener subscribes to an event type (for all sources, or for one GameObject) and
/// receives each dispatched event through its own method On&lt;EventName&gt;(object source, EventName evt).
/// </summary>
public class EventBus : Singleton<EventBus>
{
    private class Subscription
    {
        public object Listener;
        public GameObject Source;
    }

    private Dictionary<Type, List<Subscription>> subscriptions = new Dictionary<Type, List<Subscription>>();

    public void Subscribe<T>(object listener)
    {
        Subscribe<T>(null, listener);
    }

    public void Subscribe<T>(GameObject source, object listener)
    {
        List<Subscription> list;
        if (!subscriptions.TryGetValue(typeof(T), out list))
        {
            list = new List<Subscription>();
            subscriptions[typeof(T)] = list;
        }
        // Subscribing the same listener with the same source again replaces the entry, so that
        // pair is never stored twice; a null-source and a GameObject-source subscription are kept
        // side by side.
        list.RemoveAll(s => s.Listener == listener && s.Source == source);
        list.Add(new Subscription { Listener = listener, Source = source });
    }

    public void Unsubscribe<T>(object listener)
    {
        List<Subscription> list;
        if (subscriptions.TryGetValue(typeof(T), out list))
        {
            // Removes every subscription of this listener to T, whatever its source.
            list.RemoveAll(s => s.Listener == listener);
        }
    }

    public void UnsubscribeAll()
    {
        subscriptions.Clear();
    }

    public void Dispacth(object source, object evt)
    {
        List<Subscription> list;
        // The lookup is by exact type: listeners subscribed to a base class or interface of the
        // event are not reached, and a null event is ignored.
        if (evt == null || !subscriptions.TryGetValue(evt.GetType(), out list))
        {
            return;
        }

        // Iterates a copy so handlers can subscribe or unsubscribe during dispatch; removals of
        // dead listeners still act on the live list.
        foreach (Subscription s in list.ToArray())
        {
            // a destroyed listener no longer hears anything
            if (s.Listener is UnityEngine.Object && (UnityEngine.Object)s.Listener == null)
            {
                list.Remove(s);
                continue;
            }
            // ReferenceEquals rather than Unity's ==, so a destroyed source GameObject keeps
            // filtering instead of counting as no source.
            if (!ReferenceEquals(s.Source, null) && !IsFrom(source, s.Source))
            {
                continue;
            }

            // A listener without a matching On-method is skipped silently, e.g. RaceInfo needs
            // OnLapEvent(object, LapEvent) to hear LapEvent.
            MethodInfo handler = FindHandler(s.Listener.GetType(), evt.GetType());
            if (handler == null)
            {
                continue;
            }
            try
            {
                handler.Invoke(s.Listener, new object[] { source, evt });
            }
            catch (TargetInvocationException e)
            {
                // Rethrows the handler's own exception with its stack trace; it ends the loop, so
                // later listeners miss this event.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }

    // The source is the GameObject itself or one of its components.
    private static bool IsFrom(object source, GameObject gameObject)
    {
        if (source is GameObject)
        {
            return (GameObject)source == gameObject;
        }
        Component component = source as Component;
        return component != null && component.gameObject == gameObject;
    }

    private static MethodInfo FindHandler(Type listenerType, Type eventType)
    {
        for (Type t = listenerType; t != null; t = t.BaseType)
        {
            // DeclaredOnly at each level finds the most derived declaration first, and still finds
            // private methods declared on base classes.
            MethodInfo m = t.GetMethod("On" + eventType.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                null, new Type[] { typeof(object), eventType }, null);
            if (m != null)
            {
                return m;
            }
        }
        return null;
    }
}
