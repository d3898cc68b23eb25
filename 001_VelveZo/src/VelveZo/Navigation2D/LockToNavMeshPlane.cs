/*
 * Pins the object's z to 2 below the nav mesh's z every frame, in edit mode too. It searches the
 * scene for a NavMesh2D while none is assigned, and with onlyInEditor set the component is removed
 * at Start in play mode.
 */
using UnityEngine;

using UnityEngine.SceneManagement;

namespace VelveZo.Navigation2D
{
	[ExecuteInEditMode]
	public class LockToNavMeshPlane : MonoBehaviour
	{
		public NavMesh2D navMesh;
        public bool onlyInEditor = true;
		
        void OnValidate()
        {
            if (navMesh == null)
            {
                navMesh = FindObjectOfType<NavMesh2D>();
            }
		}

        void Reset()
        {
            OnValidate();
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
            if (navMesh != null)
            {
                Vector3 pos = transform.position;
                // Only z is changed; x and y stay where the object was placed.
                pos.z = navMesh.transform.position.z - 2f;
                transform.position = pos;
            }
            else
            {
                OnValidate();
            }
        }
    }
}
