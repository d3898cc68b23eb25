// Stand-in for Unity Standard Assets' ColorCorrectionCurves: keeps its curves and bakes them into a colour ramp on UpdateParameters; renders nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class ColorCorrectionCurves : PostEffectsBase
    {
        public AnimationCurve redChannel = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
        public AnimationCurve greenChannel = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
        public AnimationCurve blueChannel = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
        public bool updateTextures = true;

        // The curves baked at 256 steps, as the effect's lookup texture would hold them.
        public Color[] rgbRamp { get; private set; }

        new void Start()
        {
            base.Start();
            updateTextures = true;
            UpdateParameters();
        }

        public void UpdateParameters()
        {
            if (rgbRamp == null) rgbRamp = new Color[256];
            for (int i = 0; i < 256; i++)
            {
                float x = i / 255f;
                rgbRamp[i] = new Color(Mathf.Clamp01(redChannel.Evaluate(x)), Mathf.Clamp01(greenChannel.Evaluate(x)), Mathf.Clamp01(blueChannel.Evaluate(x)), 1f);
            }
            updateTextures = false;
        }
    }
}
