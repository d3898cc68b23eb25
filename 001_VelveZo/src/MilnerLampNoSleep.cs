using UnityEngine;

/// <summary>
/// A sleep threshold of zero keeps every child body simulated even when it is almost at rest.
/// </summary>
public class MilnerLampNoSleep : MonoBehaviour {
	void Start () {
		foreach(Rigidbody r in GetComponentsInChildren<Rigidbody>()) {
			r.sleepThreshold = 0;
		}
	}
}
