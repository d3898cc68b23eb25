using UnityEngine;

public class StartTrigger : Trigger {

	// Use this for initialization
	void Start () {
		// Fires as the scene starts. Frequency and conditions still gate it through TriggerUsed.
		TriggerUsed(TriggerState.Entered);
	}
}
