/*
 * Each frame, turns the player's distance into a fill for the linked triggerable: 1 at or inside
 * closeDist, 0 at or beyond farDist. With closeDist 0 and farDist 10, a distance of 4 gives a fill
 * of 0.6.
 */
using UnityEngine;

public class ProximityTrigger : MonoBehaviour
{
	public RadioTriggerable triggerable;

	public float farDist = 10f;
	public float closeDist;
    

	private void Update()
	{        
        if (PlayerCharacter.main != null)
		{
			float distance = (PlayerCharacter.main.transform.position - this.transform.position).magnitude;
            float fill = 1f - UnityEngine.Mathf.Clamp01(UnityEngine.Mathf.InverseLerp(closeDist, farDist, distance));
			if (triggerable != null)
			{
				triggerable.FillUpdate(fill);
			}
        }
	}
}
