using System;

/// <summary>
/// A handler set for one event type; register it on EventBus&lt;T&gt; to receive the event.
/// </summary>
public class EventBinding<T> : IEventBinding<T> where T : IEvent
{
    public Action<T> OnEvent { get; set; } = _ => { };
    public Action OnEventNoArgs { get; set; } = () => { };

    public EventBinding()
    {
    }

    public EventBinding(Action<T> onEvent)
    {
        this.OnEvent = onEvent;
    }

    public void AddToEventNoArgs(Action onEventNoArgs) => this.OnEventNoArgs += onEventNoArgs;

    public void RemoveFromEventNoArgs(Action onEventNoArgs) => this.OnEventNoArgs -= onEventNoArgs;
}
