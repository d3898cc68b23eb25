/*
 * Stores serialized iOS and Android identifier strings and exposes an OpenStorePage method whose
 * body is empty.
 */
using UnityEngine;

public class StorePageHelper : MonoBehaviour
{
	[SerializeField]
	private string iOSId;

	[SerializeField]
	private string androidId;

	public void OpenStorePage()
	{
	}
}
