using UnityEngine;

[RequireComponent(typeof(Camera))]
public class EnableHDROnPlatforms : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        // Turns HDR on for this camera on every platform, whatever the class name suggests.
        GetComponent<Camera>().allowHDR = true;
    }
}
