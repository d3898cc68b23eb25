using UnityEngine;

/// <summary>
/// A character's flashlight: its lights and any glow or beam objects switch together.
/// </summary>
public class CharacterFlashlight : MonoBehaviour
{
    public Light[] lights = new Light[0];
    public GameObject[] beamObjects = new GameObject[0];
    public bool startOn;

    private void Awake()
    {
        TurnOn(startOn);
    }

    public void TurnOn(bool on)
    {
        for (int i = 0; i < lights.Length; i++)
        {
            if (lights[i] != null)
                lights[i].enabled = on;
        }
        for (int i = 0; i < beamObjects.Length; i++)
        {
            if (beamObjects[i] != null)
                beamObjects[i].SetActive(on);
        }
    }
}
