/*
 * A camera image effect that blends a noise ramp over the screen, scaled by influence. Properties
 * are pushed to the material every frame, and the frame passes through untouched when influence is
 * zero or below.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

[ExecuteInEditMode]
public class GlitchEffect : ImageEffectBase
{
    public Texture noise;
    public Texture noiseRamp;
    public float rampStretch = 4;

    public float influence = 1;

    public float rampOffset;
    public float screenOffset;

    /// <summary>
    /// HDR color without alpha, so tint channels may exceed 1.
    /// </summary>
    [ColorUsage(false, true)] public Color tint = Color.white;

    private bool _doUpdate = true;

    // Called by the camera to apply the image effect
    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if (influence <= 0 || !_doUpdate)
        {
            Graphics.Blit(source, destination);
            return;
        }

        // Setup the image for the shader we're applying
        material.SetTexture("_Noise", noise);
        material.SetTexture("_NoiseRamp", noiseRamp);
        material.SetTexture("_RendTex", source);
        material.SetFloat("_NoiseRampStretch", rampStretch);
        material.SetFloat("_RampOffset", rampOffset);
        material.SetFloat("_Multiplier", influence);
        material.SetFloat("_ScreenOffset", screenOffset);
        material.SetColor("_Tint", tint);

        Graphics.Blit(source, destination, material);
    }
}
