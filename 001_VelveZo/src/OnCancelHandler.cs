using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Turns the UI Cancel event on this object into the inspector-assigned onCancel event.
/// </summary>
public class OnCancelHandler : MonoBehaviour, ICancelHandler {
    public UnityEvent onCancel;
    public void OnCancel (BaseEventData data) {
        HandleCancel();
    }

    public void HandleCancel() {
        onCancel.Invoke();
    }
}
