/*
 * Marks the z plane that follower flashlights snap to.
 */
using UnityEngine;

public class EnvFlashlightZTarget : MonoBehaviour
{
    public bool NeedDuplicate;
    /// <summary>
    /// Added to the z of the duplicate light only.
    /// </summary>
    public float DuplicateZOffset;
}
