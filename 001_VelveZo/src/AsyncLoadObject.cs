/*
 * Activates the serialized objects one at a time, waiting for the end of a frame before the first
 * and after each, so activation is spread over successive frames.
 */
using System.Collections;
using UnityEngine;

public class AsyncLoadObject : MonoBehaviour
{
	[SerializeField]
	private GameObject[] _loadedObject;

	private IEnumerator Start()
	{
		yield return new WaitForEndOfFrame();
		for (int i = 0; i < _loadedObject.Length; i++)
		{
			_loadedObject[i].SetActive(value: true);
			yield return new WaitForEndOfFrame();
		}
	}
}
