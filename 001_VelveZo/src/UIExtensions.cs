using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Extension helpers for delayed calls and alpha fades on UI and sprite renderers.
/// </summary>
public static class UIExtensions
{
    /// <summary>
    /// Waits in unscaled time, so the call still fires while Time.timeScale is zero, as in a paused
    /// menu.
    /// </summary>
    public static void InvokeUnscaled(this MonoBehaviour behaviour, string methodName, float time)
    {
        behaviour.StartCoroutine(_InvokeUnscaled(behaviour, methodName, time));
    }

    static IEnumerator _InvokeUnscaled(MonoBehaviour behaviour, string methodName, float time)
    {
        yield return WaitForUnscaledSeconds.Wait(time);

        // Invoke with zero delay runs the method by name; a misspelled name fails only at run
        // time.
        behaviour.Invoke(methodName, 0);

        yield break;
    }

    /// <summary>
    /// Fades over scaled time, so a zero time scale freezes it. A time of zero or less skips the
    /// loop and leaves alpha unchanged.
    /// </summary>
    public static IEnumerator FadeCanvasGroup(this CanvasRenderer rend, float targetAlpha, float time)
    {
        float start = rend.GetAlpha();

        float t = 0;
        while (t < time)
        {
            // MoveTowards clamps t at time, so the last step lerps exactly to targetAlpha.
            t = Mathf.MoveTowards(t, time, Time.deltaTime);

            rend.SetAlpha((Mathf.Lerp(start, targetAlpha, t / time)));

            yield return null;
        }
    }

    public static IEnumerator Fade(this CanvasGroup rend, float targetAlpha, float time, float delay = 0)
    {
        // Destroyed groups compare equal to null in Unity, so the fade stops quietly.
        if (rend == null)
        {
            yield break;
        }

        float start = rend.alpha;

        float t = 0;

        if (delay > 0)
        {
            // The start alpha is read before the delay, so changes made during the delay are
            // overwritten by the fade.
            yield return new WaitForSeconds(delay);
        }

        while (t < time)
        {
            t = Mathf.MoveTowards(t, time, Time.deltaTime);
            
            if(rend != null)
            {
                rend.alpha = (Mathf.Lerp(start, targetAlpha, t / time));
                yield return null;
            }
        }
    }

    /// <summary>
    /// Same as Fade but on unscaled time, with no delay and no null check on the group.
    /// </summary>
    public static IEnumerator FadeUnscaled(this CanvasGroup rend, float targetAlpha, float time)
    {
        float start = rend.alpha;

        float t = 0;
        while (t < time)
        {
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
}
