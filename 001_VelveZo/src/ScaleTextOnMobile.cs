/*
 * Doubles the font size of this object's Text once, at Start, on mobile platforms.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScaleTextOnMobile : MonoBehaviour
{
    private void Start()
    {
        if (StaticScriptCommands.IsMobilePlatform())
        {
            GetComponent<Text>().fontSize *= 2;
        }
    }
}
