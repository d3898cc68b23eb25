/*
 * Component with an empty Start that does nothing at run time.
 */
using UnityEngine;

public class PolaroidSound : MonoBehaviour {

	void Start () {
	
	}
		public PolaroidSound() {}
}
