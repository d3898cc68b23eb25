/*
 * In Awake, disables every active EventSystem except the one on this object, leaving the others in
 * place rather than destroying them.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class KillAllOtherEventSystems : MonoBehaviour
{
  private void Awake()
  {
    Debug.Log("KillAllOtherEventSystems found");
    foreach (EventSystem evt in UnityEngine.Object.FindObjectsOfType<EventSystem>())
    {
      if (evt != GetComponent<EventSystem>())
      {
        evt.enabled = false;
      }
    }
  }   
}
