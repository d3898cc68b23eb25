/// <summary>
/// Run states of a script: idle, running, paused or being cancelled.
/// </summary>
public enum ScriptState
{
	Idle,
	Running,
	Paused,
	Cancelling
}
