/*
 * Keeps one combined delegate per event name. Start and stop add or remove a listener by delegate
 * arithmetic, and removing the last listener leaves null, which TriggerEvent skips.
 */
using System.Collections.Generic;
using UnityEngine.Events;

public static class EventManager
{
    private static readonly Dictionary<string, UnityAction> _events = new();

    public static void StartListening(string eventName, UnityAction listener)
    {
        _events[eventName] = _events.GetValueOrDefault(eventName) + listener;
    }

    public static void StopListening(string eventName, UnityAction listener)
    {
        _events[eventName] = _events.GetValueOrDefault(eventName) - listener;
    }

    // Calls the listeners found at the trigger, even one that stops listening meanwhile.
    public static void TriggerEvent(string eventName)
    {
        _events.GetValueOrDefault(eventName)?.Invoke();
    }
}
