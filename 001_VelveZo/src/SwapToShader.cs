/*
 * On Awake, assigns shader to this renderer's shared material when shader, renderer and material
 * all exist.
 */
using UnityEngine;

public class SwapToShader : MonoBehaviour
{
    public Shader shader;

    void Awake()
    {
        if (shader != null && GetComponent<Renderer>() != null && GetComponent<Renderer>().sharedMaterial != null)
        {
            GetComponent<Renderer>().sharedMaterial.shader = shader;
        }
    }
}
