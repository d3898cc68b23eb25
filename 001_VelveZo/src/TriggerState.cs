/// <summary>
/// Stored as an int by OnTriggerType entry nodes, so the order matters.
/// </summary>
public enum TriggerState
{
	Entered,
	Exited,
	Stayed
}
