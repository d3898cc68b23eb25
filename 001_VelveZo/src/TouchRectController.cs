/*
 * Holds the touch zones and tests points against them, exposed through a static instance set in
 * Awake. HitInRect stores its result in IsHit and stores the matching zone in HitRect.
 */
using UnityEngine;

public class TouchRectController : MonoBehaviour
{
    private static TouchRectController _controller;
    public static TouchRectController Controller
    {
        get
        {
            return _controller;
        }
    }
    [SerializeField]
    private TouchRect[] _rects;

    [SerializeField]
    private TouchRect[] _disableRects;

    public TouchRect HitRect;

    public bool IsHit;

    private void Awake()
    {
        _controller = this;
    }

    public bool HitInRect(Vector3 position)
    {
        // An empty zone list counts as a hit, and HitRect keeps its previous value.
        if (_rects.Length == 0)
        {
            return IsHit = true;
        }
        for (int i = 0; i < _rects.Length; i++)
        {
            // Zones are checked in array order and inactive zones are skipped, so the first active
            // match wins. The Vector3 becomes a Vector2, which drops z.
            if (_rects[i].IsActiveZone && _rects[i].ContainsPosition(position))
            {
                HitRect = _rects[i];
                return IsHit = true;
            }
        }
        // A miss leaves HitRect holding the last zone that matched.
        return IsHit = false;
        
    }
}
