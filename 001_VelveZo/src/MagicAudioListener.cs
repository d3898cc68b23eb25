/*
 * Moves the listener onto the line from the player to the main camera in LateUpdate, so it follows
 * both after they have moved. Frames where either one is missing are skipped.
 */
using UnityEngine;

[RequireComponent(typeof(AudioListener))]
public class MagicAudioListener : MonoBehaviour {
    [Range(0, 1)]
    public float playerToCamRatio = .2f;
    public float speed = 5f;


    void LateUpdate() {
        if (PlayerCharacter.main != null && Camera.main != null) {
            Vector3 camPos = Camera.main.transform.position;
            camPos.z = PlayerCharacter.main.transform.position.z;

            // With ratio 0.2, a player at x 0 and a camera at x 10 give x 2, at the player's
            // depth.
            Vector3 newPos = Vector3.Lerp(PlayerCharacter.main.transform.position, camPos, playerToCamRatio);
            transform.position = newPos;
        }
    }
}
