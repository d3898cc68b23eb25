/*
 * Captures a screenshot before a level load and stages the load through the LoadingScene-Glitch
 * scene. It ends with a white flash that settles into black, then fades the picture back in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GlitchLoadSequence : LevelLoadSequence
{
    private static Texture2D _screengrab = null;

    public static Texture2D screengrab
    {
        get
        {
            return _screengrab;
        }
    }

    public override string stagingLevel
    {
        get
        {
            return "LoadingScene-Glitch";
        }
    }

    public void ClearScreengrab()
    {
        _screengrab = null;
    }



    public override IEnumerator OnPreLoad()
    {

        yield return WaitForUnscaledSeconds.Wait(0.5f);

        // ReadPixels waits for end of frame so the frame is fully drawn. The whole screen is
        // copied into an RGB24 texture without mipmaps, which stays in the static field until
        // ClearScreengrab drops it.
        yield return new WaitForEndOfFrame();
        var tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        tex.Apply();
        _screengrab = tex;
    }
    public override IEnumerator OnStartLoad()
    {
        yield break;
    }

    public override IEnumerator OnFinishLoad()
    {
        yield return ColorCard.FadeToColor(Color.white, 0.1f);
        // This hold uses scaled time, unlike the unscaled pre-load wait, so Time.timeScale
        // stretches or stalls it.
        yield return new WaitForSeconds(0.25f);
        yield return ColorCard.FadeToColor(Color.black, 1f);
    }

    public override IEnumerator OnPostLoad()
    {
        yield return ColorCard.FadeToPicture(0.5f);
    }
}
