/*
 * Doubles the assigned RectTransform's size once, at Start, when StaticScriptCommands reports a
 * mobile platform.
 */
using UnityEngine;

public class ScaleRectOnMobile : MonoBehaviour
{
    [SerializeField]
    private RectTransform _rect;

    private void Start()
    {
        if (StaticScriptCommands.IsMobilePlatform())
        {
            _rect.sizeDelta *= 2f;
        }
    }
}
