using UnityEngine;

namespace VelveZo.Builds
{
	/// <summary>
	/// One step of a build, run with the build's data and scheme; returns whether it succeeded.
	/// </summary>
	public abstract class BuildStep : ScriptableObject
	{
		public abstract bool Execute(BuildData data, BuildScheme scheme);
	}
}
