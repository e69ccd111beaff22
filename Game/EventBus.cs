using System.Collections.Generic;

/// <summary>
/// One static channel per event type. Raise calls every registered binding in registration
/// order; a binding registered twice is called once.
/// </summary>
public static class EventBus<T> where T : IEvent
{
    private static readonly List<IEventBinding<T>> bindings = new List<IEventBinding<T>>();

    public static void Register(EventBinding<T> binding)
    {
        if (binding != null && !bindings.Contains(binding))
        {
            bindings.Add(binding);
        }
    }

    public static void Deregister(EventBinding<T> binding)
    {
        bindings.Remove(binding);
    }

    /// <summary>
    /// Works on a copy, so a handler may register or deregister bindings while the event runs.
    /// </summary>
    public static void Raise(T @event)
    {
        foreach (var binding in bindings.ToArray())
        {
            binding.OnEvent?.Invoke(@event);
            binding.OnEventNoArgs?.Invoke();
        }
    }
}
