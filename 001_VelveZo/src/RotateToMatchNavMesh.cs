/*
 * Tilts the object each frame to follow the nav mesh slope toward a point xoffset units to its
 * right.
 */
using UnityEngine;
using VelveZo.Navigation2D;

public class RotateToMatchNavMesh : LockToNavMesh
{
    public float xoffset = 3f;

    private NavMeshPositionData _posCache;

    private void LateUpdate()
    {
        Vector3 aheadPos = navMesh.SamplePosition(ref _posCache, transform.position + (Vector3.right * xoffset), NavMeshSurfaceType.Any, Vector3.down, true).position;
        // The z is reset so the direction stays in the 2D plane.
        aheadPos.z = transform.position.z;

        // Crossing forward with the direction gives its perpendicular; used as the up vector, it
        // makes the object stand normal to the slope.
        Vector3 perp = Vector3.Cross(Vector3.forward, (aheadPos - transform.position).normalized);

        Quaternion rot = Quaternion.LookRotation(Vector3.forward, perp);

        // At 60 fps, a factor of deltaTime times 15 covers a quarter of the remaining angle each
        // frame.
        transform.rotation = Quaternion.Slerp(transform.rotation, rot, Time.deltaTime * 15f);


    }
}
