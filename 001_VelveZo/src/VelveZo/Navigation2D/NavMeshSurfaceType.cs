namespace VelveZo.Navigation2D
{
	/// <summary>
	/// Saved as an int in nav mesh data. Normal is 0, the plain walkable surface.
	/// </summary>
	public enum NavMeshSurfaceType
	{
		Normal = 0,
		Any,
		Climb,
		AIOnly,
		Blocked,
		RootAnimation
	}
}
