using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Vector swizzles, rect helpers and number parsing shared by navigation, camera and input code.
/// </summary>
public static class MathExtensions
{
    public static Vector3 xz3(this Vector3 v)
    {
        return new Vector3(v.x, 0f, v.z);
    }

    public static Vector3 xy3(this Vector3 v)
    {
        return new Vector3(v.x, v.y, 0f);
    }

    public static Vector2 xy(this Vector3 v)
    {
        return new Vector2(v.x, v.y);
    }

    /// <summary>
    /// The world XY rect an orthographic camera sees, centred on the camera.
    /// </summary>
    public static Rect Get2DBounds(this Camera cam)
    {
        float halfHeight = cam.orthographicSize;
        float halfWidth = halfHeight * cam.aspect;
        Vector3 c = cam.transform.position;
        return new Rect(c.x - halfWidth, c.y - halfHeight, halfWidth * 2f, halfHeight * 2f);
    }

    /// <summary>
    /// Reads a number stored in JSON, whatever numeric type it was parsed as.
    /// </summary>
    public static float ParseFloat(object value)
    {
        return Convert.ToSingle(value, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Zero inside the dead zone; beyond it the rest of the range is rescaled to start at zero and
    /// multiplied by scale. For example, 0.55 with dead zone 0.1 and scale 1 gives 0.5.
    /// </summary>
    public static float MovementWithDeadZone(float value, float deadZone, float scale)
    {
        float magnitude = Mathf.Abs(value);
        if (magnitude <= deadZone)
            return 0f;
        return Mathf.Sign(value) * (magnitude - deadZone) / (1f - deadZone) * scale;
    }

    /// <summary>
    /// A copy of the rect, smaller by amount in width and height, with the same centre.
    /// </summary>
    public static Rect ShrinkTowardsCenter(this Rect rect, Vector2 amount)
    {
        return new Rect(rect.x + amount.x / 2f, rect.y + amount.y / 2f, rect.width - amount.x, rect.height - amount.y);
    }

    /// <summary>
    /// Clamps x and y into the rect, keeping z. On an axis where the rect has negative size the
    /// point goes to the rect's centre.
    /// </summary>
    public static Vector3 ConstrainPointToRect(this Rect rect, Vector3 point)
    {
        Vector2 center = rect.center;
        point.x = rect.width >= 0 ? Mathf.Clamp(point.x, rect.xMin, rect.xMax) : center.x;
        point.y = rect.height >= 0 ? Mathf.Clamp(point.y, rect.yMin, rect.yMax) : center.y;
        return point;
    }
}
