/// <summary>
/// Activity states, declared as enum members whose values follow declaration order.
/// </summary>
public enum ActivityState
{
    Idle,
    Gaming,
    WatchingVideo,
    Annoyed,
    Focused,
    Listening,
    Sleeping
}
