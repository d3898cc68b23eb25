/*
 * Shows or hides the map object when this component is enabled, following the player's map-input
 * flag, and hides it again on disable.
 */
using UnityEngine;

public class ActivateMapRoot : MonoBehaviour
{
	[SerializeField]
	private GameObject _map;

	private void OnEnable()
	{
		// With no player character yet, the map keeps whatever active state it already had.
		if (PlayerCharacter.main != null)
		{
			_map.SetActive(PlayerCharacter.main.mapInputEnabled);
		}
	}

	private void OnDisable()
	{
		_map.gameObject.SetActive(value: false);
	}
}
