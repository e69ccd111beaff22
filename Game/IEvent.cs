/// <summary>
/// Marker for the structs that travel on EventBus&lt;T&gt;.
/// </summary>
public interface IEvent
{
}
