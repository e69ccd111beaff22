/*
 * Interface holding two callbacks for an event: one receives the T value, one takes no arguments.
 */
using System;

public interface IEventBinding<T>
{
    Action<T> OnEvent { get; set; }
    Action OnEventNoArgs { get; set; }
}
