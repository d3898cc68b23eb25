using UnityEngine;
using VelveZo;

namespace VelveZo.Navigation2D
{
	/// <summary>
	/// 2d Nav plane.
	/// NOT CURRENTLY USED
	/// </summary>
	[RequireComponent(typeof(NavMesh2D))]
	public class NavPlane2D : MonoBehaviour {
		
		/// <summary>
		/// Left empty.
		/// </summary>
		void Awake () {
			
		}
	}
}
