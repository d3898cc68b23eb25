/*
 * Applies an underwater shader to every rendered frame, including in the editor. It has no
 * passthrough branch, and its parameters are reassigned each frame, so inspector edits show at
 * once.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

[ExecuteInEditMode]
public class UnderwaterCamera : ImageEffectBase
{
    public Color color = Color.white;
    public float bumpDepth = 1f;
    public float tiling = 1f;
    public float speed = 1f;

    // Called by the camera to apply the image effect
    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        material.SetColor("_Color", color);
        material.SetFloat("_BumpDepth", bumpDepth);
        material.SetFloat("_Tiling", tiling);
        material.SetFloat("_Speed", speed);
        Graphics.Blit(source, destination, material);
    }
}
