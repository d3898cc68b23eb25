/*
 * Copies the source light's color and range onto the target light every frame, so the target
 * follows the source; other properties stay untouched.
 */
using UnityEngine;

public class LightDuplicate : MonoBehaviour
{
	[SerializeField]
	private Light _lightDuplicateFrom;

	[SerializeField]
	private Light _lightDuplicateTo;

	private void Update()
	{
		_lightDuplicateTo.color = _lightDuplicateFrom.color;
		_lightDuplicateTo.range = _lightDuplicateFrom.range;
	}
}
