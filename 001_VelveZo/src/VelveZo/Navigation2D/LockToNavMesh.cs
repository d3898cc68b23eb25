/*
 * Runs every frame outside play mode as well as in it. Reset and Update both call Lock. When
 * onlyInEditor is set, Start removes the component once play mode begins.
 */
using UnityEngine;

using UnityEngine.SceneManagement;

namespace VelveZo.Navigation2D
{
	[ExecuteInEditMode]
	public class LockToNavMesh : MonoBehaviour
	{
		public NavMesh2D navMesh;
		public bool onlyInEditor = true;
		public float offsetAllowed = 0.5f;

		NavMeshPositionData _posCache;

		void OnValidate()
		{
		}

		void Lock()
		{
		}

		void Reset()
		{
			Lock();
		}

		void Start()
		{
			if (onlyInEditor && Application.isPlaying)
			{
				Destroy(this);
			}
		}

		void Update()
		{
			Lock();
		}


		/// <summary>
		/// Pulls the object back toward the sampled nav mesh point along the same direction, so it
		/// ends at most offsetAllowed away. An object 2 units off with 0.5 allowed ends 0.5 away.
		/// </summary>
		void MoveToNavMesh()
		{
			if (navMesh != null)
			{
				NavMeshPositionData tmpPosData = navMesh.SamplePosition(ref _posCache, transform.position, NavMeshSurfaceType.Any, Vector3.down, true);
				Vector3 offset = transform.position - tmpPosData.position;
				if (offset.magnitude > offsetAllowed)
				{
					transform.position = tmpPosData.position + offset.normalized * offsetAllowed;
				}
			}
		}

		void FindNavMesh()
		{
            if (navMesh == null)
            {
                NavMesh2D navMesh2D = FindObjectOfType<NavMesh2D>();
                if (navMesh2D != null && navMesh2D.enabled)
                {
                    navMesh = navMesh2D;
                }
            }
		}
        
    }
}
