/// <summary>
/// Generic callback that receives event data; T must derive from BaseEvent.
/// </summary>
public delegate void UnityEventHandler<T>(T data) where T : BaseEvent;
