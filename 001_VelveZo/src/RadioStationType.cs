/// <summary>
/// Kinds of radio station: basic, ghost, military, tour and important.
/// </summary>
public enum RadioStationType
{
	Basic,
	Ghost,
	Military,
	Tour,
	Important
}
