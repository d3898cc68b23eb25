/*
 * Extension helpers for timed effects: an Invoke that waits on unscaled time, alpha fades for
 * canvas renderers, canvas groups and sprites, and alpha accessors. Each fade interpolates from
 * the alpha read at its start toward the target, using elapsed time divided by duration. Sprite
 * fades run on the shared YieldHelper and are tracked per renderer in a static dictionary, so a
 * newer fade stops the older one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class UIExtensions
{
    public static void InvokeUnscaled(this MonoBehaviour behaviour, string methodName, float time)
    {
        // The coroutine runs on the behaviour itself, so deactivating its GameObject or destroying
        // it cancels the pending call.
        behaviour.StartCoroutine(_InvokeUnscaled(behaviour, methodName, time));
    }

    static IEnumerator _InvokeUnscaled(MonoBehaviour behaviour, string methodName, float time)
    {
        yield return WaitForUnscaledSeconds.Wait(time);

        behaviour.Invoke(methodName, 0);

        yield break;
    }

    public static IEnumerator FadeCanvasGroup(this CanvasRenderer rend, float targetAlpha, float time)
    {
        float start = rend.GetAlpha();

        float t = 0;
        // MoveTowards clamps t at time, so the last step lands exactly on the target. A time of
        // zero or less skips the loop and leaves the alpha unchanged. For example, start 1, target
        // 0 and time 0.5 give 0.5 after 0.25 seconds.
        while (t < time)
        {
            t = Mathf.MoveTowards(t, time, Time.deltaTime);

            rend.SetAlpha((Mathf.Lerp(start, targetAlpha, t / time)));

            yield return null;
        }
    }

    public static IEnumerator Fade(this CanvasGroup rend, float targetAlpha, float time, float delay = 0)
    {
        if (rend == null)
        {
            yield break;
        }

        float start = rend.alpha;

        float t = 0;

        if (delay > 0)
        {
            // The delay and the fade both use scaled time, so both stall while the time scale is
            // zero.
            yield return new WaitForSeconds(delay);
        }

        while (t < time)
        {
            t = Mathf.MoveTowards(t, time, Time.deltaTime);
            
            // Checking every frame means a destroyed group ends the coroutine instead of throwing.
            if(rend != null)
            {
                rend.alpha = (Mathf.Lerp(start, targetAlpha, t / time));
                yield return null;
            }
            else
            {
                yield break;
            }
        }
    }

    public static IEnumerator FadeUnscaled(this CanvasGroup rend, float targetAlpha, float time)
    {
        float start = rend.alpha;

        float t = 0;
        while (t < time)
        {
            // This uses unscaled time, so the fade still advances while the game is paused.
            t = Mathf.MoveTowards(t, time, Time.unscaledDeltaTime);

            rend.alpha = (Mathf.Lerp(start, targetAlpha, t / time));

            yield return null;
        }
    }

    public static float GetAlpha(this SpriteRenderer rend)
    {
        return rend.color.a;
    }

    public static void SetAlpha(this SpriteRenderer rend, float alpha)
    {
        var c = rend.color;
        c.a = alpha;
        rend.color = c;
    }

    public static Color WithAlpha(this Color color, float alpha)
    {
        color.a = alpha;
        return color;
    }

    static Dictionary<SpriteRenderer, Coroutine> _spriteFades = new Dictionary<SpriteRenderer, Coroutine>();

    /// <summary>
    /// Starts the fade on the shared YieldHelper and returns at once; a new fade of the same
    /// renderer replaces the running one.
    /// </summary>
    public static void Fade(this SpriteRenderer rend, float targetAlpha, float time)
    {
        if (rend == null)
            return;

        Coroutine running;
        // Only one fade runs per renderer. The new fade starts from whatever alpha the stopped
        // fade left.
        if (_spriteFades.TryGetValue(rend, out running) && running != null)
            YieldHelper.StopCoroutine(running);
        _spriteFades[rend] = YieldHelper.StartCoroutine(_FadeSprite(rend, targetAlpha, time));
    }

    static IEnumerator _FadeSprite(SpriteRenderer rend, float targetAlpha, float time)
    {
        float start = rend.GetAlpha();

        float t = 0;
        while (t < time)
        {
            // The first yield comes before any change, so the first alpha step happens a frame
            // after the call.
            yield return null;
            // A destroyed renderer ends the fade.
            if (rend == null)
                break;
            t = Mathf.MoveTowards(t, time, Time.deltaTime);
            rend.SetAlpha(Mathf.Lerp(start, targetAlpha, t / time));
        }
        // The alpha snaps to the target at the end. When time is zero or less the loop never runs,
        // so this sets the alpha at once.
        if (rend != null)
            rend.SetAlpha(targetAlpha);
        _spriteFades.Remove(rend);
    }
}
