using UnityEngine;

/// <summary>
/// A character's flashlight: its lights switch together.
/// </summary>
public class CharacterFlashlight : MonoBehaviour
{
    public Light[] lights = new Light[0];

    public void TurnOn(bool on)
    {
        for (int i = 0; i < lights.Length; i++)
        {
            if (lights[i] != null)
                lights[i].enabled = on;
        }
    }
}
