/*
 * Keeps the current, or first, event system across scene loads and destroys any other.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MainEventSystem : MonoBehaviour {

	// Use this for initialization
	void Start ()
	{
		if(EventSystem.current == null || EventSystem.current == GetComponent<EventSystem>())
		{
			DontDestroyOnLoad(gameObject);
		}
		else
		{
		Destroy(gameObject);
		}
	}
}
