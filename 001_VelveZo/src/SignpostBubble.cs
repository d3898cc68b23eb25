/*
 * Drives a UI text and an Animator's open flag through SetText, Show and Hide. It stays subscribed
 * to CameraRig.onAfterCameraUpdate for its lifetime with a handler that runs no statements.
 */
using UnityEngine;
using UnityEngine.UI;
using VelveZo.CameraChain;

public class SignpostBubble : MonoBehaviour
{
    public Text textObject;
    public Image signImage;

    private bool _showing;

    public bool isShowing
    {
        get
        {
            return _showing;
        }
    }

    /// <summary>
    /// Subscribes to the camera update until destroyed.
    /// </summary>
    void Awake()
    {
        CameraRig.onAfterCameraUpdate += AfterCameraUpdate;
    }

    void OnDestroy()
    {
        // Unsubscribing keeps the static event from calling into a destroyed component.
        CameraRig.onAfterCameraUpdate -= AfterCameraUpdate;
    }

    void AfterCameraUpdate()
    {
    }

    public void SetText(string text)
    {
        textObject.text = text;
    }

    public void Show()
    {
        _showing = true;

        // Needs an Animator on this same object; the flag is written only when it differs.
        if (!GetComponent<Animator>().GetBool("open"))
        {
            GetComponent<Animator>().SetBool("open", true);
        }
    }

    public void Hide()
    {
        _showing = false;

        if (GetComponent<Animator>().GetBool("open"))
        {
            GetComponent<Animator>().SetBool("open", false);
        }
    }
}
