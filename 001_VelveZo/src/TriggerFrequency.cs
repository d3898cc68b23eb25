/// <summary>
/// How often a Trigger may fire. The "Set" variants also write their flag when fired.
/// </summary>
public enum TriggerFrequency
{
	Always,
	OnceUntilDone,
	OncePerLoad,
	IfNotFlagSet,
	IfNotFlag,
	IfFlagSet,
	IfFlag,
	OncePerSave
}
