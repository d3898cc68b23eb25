/*
 * A camera image effect that adds noise to the screen through a shader. Its noise, threshold,
 * intensity and brightness values can be set directly, eased each frame toward presets for
 * numbered stages, or forced into a short glitch. When noise is off or the threshold is at least
 * 1, the frame passes through unchanged. ScreenGlitch pauses stage easing until EndScreenGlitch
 * runs.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

[ExecuteInEditMode]
public class FullScreenGhostEffect : ImageEffectBase
{
    public Texture noise;
    public float intensity = 1;
    public Color color = Color.white;
    public float noiseAmount;
    public float noiseThreshold;
    public float brightnessOffset;
    public Shader alphaBugShader;

    public bool useStages;
    private int _stage;
    private bool _doUpdate = true;

    /// <summary>
    /// ExecuteInEditMode runs Awake in the editor too, so the shader is swapped only in play mode.
    /// </summary>
    void Awake()
    {
        if (Application.isPlaying && alphaBugShader != null)
            shader = alphaBugShader;
    }

    // Called by the camera to apply the image effect
    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // Skips the material entirely, so no shader cost is paid for an invisible effect.
        if (noiseAmount <= 0 || noiseThreshold >= 1)
        {
            Graphics.Blit(source, destination);
            return;
        }

        // Setup the image for the shader we're applying
        material.SetTexture("_Noise", noise);
        material.SetFloat("_Intensity", intensity); 
        material.SetFloat("_NoiseAmount", noiseAmount);
        material.SetFloat("_NoiseThreshold", noiseThreshold);
        material.SetTexture("_ExplicitRendTex", source);
        material.SetFloat("_OffsetBrightness", brightnessOffset); 
        material.SetColor("_Color", color);

        Graphics.Blit(source, destination, material);
    }

    /// <summary>
    /// Enables the component so that Update runs; the new stage's targets are then approached
    /// gradually.
    /// </summary>
    public void SetStage(int stage)
    {
        enabled = true;
        _stage = stage;
    }

    /// <summary>
    /// A threshold of -1 forces the noise path; _doUpdate stops stage easing from overwriting these
    /// values until the Invoke fires after time seconds.
    /// </summary>
    public void ScreenGlitch(float time = 0.25f)
    {
        enabled = true;
        noiseAmount = 0.02f;
        noiseThreshold = -1;
        intensity = 1;
        brightnessOffset = 10;
        _doUpdate = false;
        Invoke("EndScreenGlitch", time);
    }

    /// <summary>
    /// Resets to passthrough values and disables the component, which also stops Update, so stage
    /// easing only resumes after SetStage re-enables it.
    /// </summary>
    private void EndScreenGlitch()
    {
        enabled = false;
        noiseAmount = 0f;
        noiseThreshold = 1;
        intensity = 1;
        brightnessOffset = 1;
        _doUpdate = true;
    }

    /// <summary>
    /// Each Lerp moves deltaTime of the remaining gap per frame. Example: noise 0.15 toward 0 at 60
    /// fps becomes about 0.1475 after one frame, an exponential approach that depends on frame
    /// rate. Mathf.Lerp clamps t to 1, so the ×15 multiplier snaps on frames of 1/15 s or longer.
    /// </summary>
    private void Update()
    {
        if (!useStages || !_doUpdate) return;
        
        switch (_stage)
        {
            // Heads toward the passthrough values of noise 0 and threshold 1.
            case 0:
                noiseAmount = Mathf.Lerp(noiseAmount, 0, Time.deltaTime);
                noiseThreshold = Mathf.Lerp(noiseThreshold, 1, Time.deltaTime);
                intensity = Mathf.Lerp(intensity, 1, Time.deltaTime);
                brightnessOffset = Mathf.Lerp(brightnessOffset, 1, Time.deltaTime);
                break;
            case 1:
                noiseAmount = Mathf.Lerp(noiseAmount, 0.001f, Time.deltaTime);
                noiseThreshold = Mathf.Lerp(noiseThreshold, 0.1f, Time.deltaTime);
                intensity = Mathf.Lerp(intensity, 1, Time.deltaTime);
                brightnessOffset = Mathf.Lerp(brightnessOffset, 5, Time.deltaTime);
                break;

            case 2:
                noiseAmount = Mathf.Lerp(noiseAmount, 0.01f, Time.deltaTime);
                noiseThreshold = Mathf.Lerp(noiseThreshold, 0.75f, Time.deltaTime);
                intensity = Mathf.Lerp(intensity, 1, Time.deltaTime);
                brightnessOffset = Mathf.Lerp(brightnessOffset, 20, Time.deltaTime);
                break;

            case 3:
                noiseAmount = Mathf.Lerp(noiseAmount, 0.01f, Time.deltaTime);
                noiseThreshold = Mathf.Lerp(noiseThreshold, 0.5f, Time.deltaTime);
                intensity = Mathf.Lerp(intensity, 1, Time.deltaTime);
                brightnessOffset = Mathf.Lerp(brightnessOffset, 20, Time.deltaTime);
                break;

            case 4:
                noiseAmount = Mathf.Lerp(noiseAmount, 0.01f, Time.deltaTime);
                noiseThreshold = Mathf.Lerp(noiseThreshold, 0.5f, Time.deltaTime);
                intensity = Mathf.Lerp(intensity, 1, Time.deltaTime);
                brightnessOffset = Mathf.Lerp(brightnessOffset, 20, Time.deltaTime);
                break;

            // From stage 5 on, a threshold heading to -1 keeps the shader path active.
            case 5:
                noiseAmount = Mathf.Lerp(noiseAmount, 0.02f, Time.deltaTime);
                noiseThreshold = Mathf.Lerp(noiseThreshold, -1, Time.deltaTime);
                intensity = Mathf.Lerp(intensity, 1, Time.deltaTime);
                brightnessOffset = Mathf.Lerp(brightnessOffset, 400, Time.deltaTime);
                break;


            case 6:
                noiseAmount = Mathf.Lerp(noiseAmount, 0.02f, Time.deltaTime);
                noiseThreshold = Mathf.Lerp(noiseThreshold, -1, Time.deltaTime);
                intensity = Mathf.Lerp(intensity, 1, Time.deltaTime);
                brightnessOffset = Mathf.Lerp(brightnessOffset, 4000, Time.deltaTime*5);
                break;

            case 7:
                noiseAmount = Mathf.Lerp(noiseAmount, 0.02f, Time.deltaTime);
                noiseThreshold = Mathf.Lerp(noiseThreshold, -1, Time.deltaTime);
                intensity = Mathf.Lerp(intensity, 0, Time.deltaTime);
                brightnessOffset = Mathf.Lerp(brightnessOffset, -500, Time.deltaTime*10);
                break;

            case 8:
                noiseAmount = Mathf.Lerp(noiseAmount, 0, Time.deltaTime);
                noiseThreshold = Mathf.Lerp(noiseThreshold, 1, Time.deltaTime);
                intensity = Mathf.Lerp(intensity, 0, Time.deltaTime);
                brightnessOffset = Mathf.Lerp(brightnessOffset, 0, Time.deltaTime * 10);
                break;

            // Uses the same targets as stage 6, but they are reached much faster.
            case 9:
                noiseAmount = Mathf.Lerp(noiseAmount, 0.02f, Time.deltaTime * 15);
                noiseThreshold = Mathf.Lerp(noiseThreshold, -1, Time.deltaTime * 15);
                intensity = Mathf.Lerp(intensity, 1, Time.deltaTime * 15);
                brightnessOffset = Mathf.Lerp(brightnessOffset, 4000, Time.deltaTime * 15);
                break;
            case 10:
                noiseAmount = Mathf.Lerp(noiseAmount, 0f, Time.deltaTime * 5);
                noiseThreshold = Mathf.Lerp(noiseThreshold, 1, Time.deltaTime * 5);
                intensity = Mathf.Lerp(intensity, 1, Time.deltaTime * 5);
                brightnessOffset = Mathf.Lerp(brightnessOffset, 1, Time.deltaTime * 5);
                break;
        }
    }
}
