/*
 * On start, if secretID is already unlocked, shows the rock pile, disables the radio trigger and
 * hides the glitch effect.
 */
using UnityEngine;

public class Secret : MonoBehaviour
{
    public GameObject rockPile;
    public RadioTrigger radioTrigger;
    public GameObject glitchEffect;
    public string secretID;

    // Use this for initialization
    void Start ()
    {
        if (SecretManager.main.IsSecretUnlocked(secretID))
        {
            rockPile.SetActive(true);
            radioTrigger.enabled = false;
            glitchEffect.SetActive(false);
        }
    }
}
