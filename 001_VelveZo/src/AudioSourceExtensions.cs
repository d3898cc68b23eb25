/*
 * Volume and pitch fades run through one routine, each with its own dictionary and getter/setter
 * pair, so a source can fade volume and pitch at once without one cancelling the other.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fire-and-forget volume and pitch fades on audio sources. Each runs on the shared YieldHelper
/// over scaled time; a new fade of the same source and property replaces the running one.
/// </summary>
public static class AudioSourceExtensions
{
    private static Dictionary<AudioSource, Coroutine> _volumeFades = new Dictionary<AudioSource, Coroutine>();
    private static Dictionary<AudioSource, Coroutine> _pitchFades = new Dictionary<AudioSource, Coroutine>();

    public static void Fade(this AudioSource source, float targetVolume, float time)
    {
        StartFade(_volumeFades, source, targetVolume, time, s => s.volume, (s, v) => s.volume = v);
    }

    public static void FadePitch(this AudioSource source, float targetPitch, float time)
    {
        StartFade(_pitchFades, source, targetPitch, time, s => s.pitch, (s, v) => s.pitch = v);
    }

    private static void StartFade(Dictionary<AudioSource, Coroutine> fades, AudioSource source, float target, float time, Func<AudioSource, float> get, Action<AudioSource, float> set)
    {
        if (source == null)
            return;

        Coroutine running;
        if (fades.TryGetValue(source, out running) && running != null)
            YieldHelper.StopCoroutine(running);
        fades[source] = YieldHelper.StartCoroutine(_Fade(fades, source, target, time, get, set));
    }

    private static IEnumerator _Fade(Dictionary<AudioSource, Coroutine> fades, AudioSource source, float target, float time, Func<AudioSource, float> get, Action<AudioSource, float> set)
    {
        // The start value is read when the coroutine begins, so a replacing fade carries on from
        // wherever the stopped one left the value.
        float start = get(source);
        float t = 0;
        // A time of zero or less skips the loop and sets the target at once.
        while (t < time)
        {
            yield return null;
            // A destroyed source ends the fade.
            if (source == null)
                break;
            // MoveTowards clamps t at time, so the last step reaches exactly the target; e.g. time
            // 0.5 with 0.3-second frames gives t 0.3, then 0.5.
            t = Mathf.MoveTowards(t, time, Time.deltaTime);
            set(source, Mathf.Lerp(start, target, t / time));
        }
        if (source != null)
            set(source, target);
        // Dropping the entry lets the next StartFade skip stopping a finished coroutine.
        fades.Remove(source);
    }
}
