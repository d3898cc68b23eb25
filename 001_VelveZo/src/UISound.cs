using UnityEngine;

/// <summary>
/// Makes an attached Audio Source behave consistent to UI sounds.
/// That is: pausable and fading in/out with the master volume.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class UISound : MonoBehaviour {
	/// <summary>
	/// ignoreListenerPause keeps UI sounds audible while the listener is paused, and reverb zones
	/// are skipped.
	/// </summary>
	void Awake () {
		GetComponent<AudioSource> ().ignoreListenerPause = true;
		GetComponent<AudioSource> ().bypassReverbZones = true;
		// Hands the source to the master volume manager so it follows master volume.
		MasterVolumeManager.main.ProcessAudioSource (GetComponent<AudioSource> ());
	}
}
