using UnityEngine;

/// <summary>
/// Its methods have empty bodies and do nothing.
/// </summary>
public class MenuGroup : MonoBehaviour {
    void Start () {
    }

    public void Enable(bool enable) {
    }
}
