/*
 * Keeps a static registry of live waypoints, adding each in Awake and removing it in OnDestroy.
 * Nearest-waypoint queries do a linear scan over that registry.
 */
using VelveZo.Navigation2D;
using System.Collections.Generic;
using UnityEngine;

public class Waypoint : MonoBehaviour {
    static List<Waypoint> _allWaypoints = new List<Waypoint>();

    public static bool sceneHasWaypoints {
        get {
            return _allWaypoints.Count > 0;
        }
    }

    public static Waypoint GetClosestWaypointTo(Vector3 pos) {
        // An empty registry returns null, and no waypoint 999999 or more away is chosen. On equal
        // distances the earlier registered waypoint wins.
        float minDist = 999999;
        Waypoint closest = null;
        foreach(Waypoint ent in _allWaypoints) {
            float dist = (pos - ent.transform.position).magnitude;

            if(dist < minDist) {
                minDist = dist;
                closest = ent;
            }
        }

        return closest;
    }

    NavMeshPositionData _navPosition;

    private void Awake() {
        _allWaypoints.Add(this);
    }

    private void OnDestroy() {
        _allWaypoints.Remove(this);
    }
}
