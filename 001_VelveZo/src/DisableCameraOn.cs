/*
 * Declares Start and Update with empty bodies, so it does nothing.
 */
using UnityEngine;

public class DisableCameraOn : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
