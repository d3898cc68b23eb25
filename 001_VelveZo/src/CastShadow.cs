using UnityEngine;

/// <summary>
/// Shows or hides a character's shadow objects; locomotion states switch it per state.
/// </summary>
public class CastShadow : MonoBehaviour
{
    public GameObject[] shadows = new GameObject[0];

    public void Enable(bool enable)
    {
        for (int i = 0; i < shadows.Length; i++)
        {
            if (shadows[i] != null)
                shadows[i].SetActive(enable);
        }
    }
}
