/*
 * Release stages of a build, from Dev through Alpha and Beta to Final.
 */
namespace VelveZo.Builds
{
	public enum BuildStage
	{
		Dev,
		Alpha,
		Beta,
		Final
	}
}
