/*
 * Holds a reference to a rumble data asset and has no behaviour here.
 */
using UnityEngine;

public class PlayHDRumble : MonoBehaviour
{
    public TextAsset rumbleFile;
    public PlayHDRumble() {}
}
