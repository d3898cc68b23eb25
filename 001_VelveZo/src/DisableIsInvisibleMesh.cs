/*
 * Keeps serialized renderer and camera references for the inspector; Update has an empty body.
 */
using UnityEngine;

public class DisableIsInvisibleMesh : MonoBehaviour
{
	[SerializeField]
	private Renderer _mesh;

	[SerializeField]
	private Camera _camera;

	private void Update()
	{
	}
}
