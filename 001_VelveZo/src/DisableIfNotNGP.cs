/*
 * Sets this object active or inactive once at start from a new-game-plus check. useAvailable picks
 * which check is used, and enableInstead inverts the result.
 */
using Oxenfree.Shared;
using UnityEngine;

public class DisableIfNotNGP : MonoBehaviour
{
    public bool useAvailable;
    public bool enableInstead;

    // Use this for initialization
    void Start()
    {
        if (useAvailable)
        {
            // With enableInstead false, the object stays active only when the check passes.
            if (StaticScriptCommands.CheckNGPAvailable())
                gameObject.SetActive(!enableInstead);
            else
                gameObject.SetActive(enableInstead);
        }
        else
        {
            if (StaticScriptCommands.CheckNewGamePlus())
                gameObject.SetActive(!enableInstead);
            else
                gameObject.SetActive(enableInstead);
        }
    }
}
