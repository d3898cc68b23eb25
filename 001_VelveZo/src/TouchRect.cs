/*
 * Builds a world-space axis-aligned rectangle from the transform once in Awake and tests 2D points
 * against it. Later moves or scale changes are not picked up.
 */
using UnityEngine;

public class TouchRect : MonoBehaviour
{

    public bool IsActiveZone;

    public bool UseZFromRect; 

    public bool DisabelRect; 

    public bool IgnorPathValidate;

    private Rect _tRect;

    private void Awake()
    {
        UpdateRect();
    }

    private void UpdateRect()
    {
        // The rectangle is centred on the position. Abs handles mirrored scale: position (4,2)
        // with scale (-2,1) gives x 3, y 1.5, width 2, height 1.
        _tRect.x = transform.position.x - Mathf.Abs(transform.lossyScale.x) / 2;
        _tRect.y = transform.position.y - Mathf.Abs(transform.lossyScale.y) / 2;
        _tRect.width = Mathf.Abs(transform.lossyScale.x);
        _tRect.height = Mathf.Abs(transform.lossyScale.y);
    }

    public bool ContainsPosition(Vector2 pos)
    {
        return _tRect.Contains(pos);
    }
}
