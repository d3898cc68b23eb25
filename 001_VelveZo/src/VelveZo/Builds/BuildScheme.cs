using System.Collections.Generic;
using UnityEngine;

namespace VelveZo.Builds
{
	/// <summary>
	/// A named build configuration; its defines are the custom scripting symbols of the build.
	/// </summary>
	[CreateAssetMenu(menuName = "VelveZo/Build/Build Scheme")]
	public class BuildScheme : ScriptableObject
	{
		public List<string> defines = new List<string>();
	}
}
