/*
 * Sets a child Animator's open flag when the player comes within distance and clears it after they
 * move away; it starts closed.
 */
using UnityEngine;
using VelveZo.CameraChain;

public class Signpost : MonoBehaviour
{
    public float distance = 3;

    /// <summary>
    /// Remembers the last state so Show and Hide run once per crossing instead of every frame.
    /// </summary>
    private bool _isClose;
    private bool _showing;

    private Animator _anim;

    public bool isShowing
    {
        get
        {
            return _showing;
        }
    }

    // Use this for initialization
    void Start ()
    {
        _anim = GetComponentInChildren<Animator>();

        Hide();
    }
    
    // Update is called once per frame
    void Update () 
    {
        if (PlayerCharacter.main != null)
        {
            float pd = (PlayerCharacter.main.transform.position - transform.position).sqrMagnitude;
            // Squared distances avoid a square root. The exit threshold is one squared unit
            // larger, so standing at the edge does not flicker: at distance 3 it opens below 9 and
            // closes above 10.
            if (!_isClose && pd < distance * distance)
            {
                Show();
                _isClose = true;
            }
            else if (_isClose && pd > (distance * distance) + 1)
            {
                Hide();
                _isClose = false;
            }
        }
    }

    public void Show()
    {
        _showing = true;

        // The parameter is only written when it changes.
        if (!_anim.GetBool("open"))
        {
            _anim.SetBool("open", true);
        }
    }

    public void Hide()
    {
        _showing = false;

        if (_anim.GetBool("open"))
        {
            _anim.SetBool("open", false);
        }
    }
   
}
