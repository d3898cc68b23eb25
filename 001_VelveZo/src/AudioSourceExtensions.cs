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
        StartFade(_volumeFades, source, _FadeVolume(source, targetVolume, time));
    }

    public static void FadePitch(this AudioSource source, float targetPitch, float time)
    {
        StartFade(_pitchFades, source, _FadePitch(source, targetPitch, time));
    }

    private static void StartFade(Dictionary<AudioSource, Coroutine> fades, AudioSource source, IEnumerator routine)
    {
        if (source == null)
            return;

        Coroutine running;
        if (fades.TryGetValue(source, out running) && running != null)
            YieldHelper.StopCoroutine(running);
        fades[source] = YieldHelper.StartCoroutine(routine);
    }

    private static IEnumerator _FadeVolume(AudioSource source, float target, float time)
    {
        float start = source.volume;
        float t = 0;
        while (t < time)
        {
            yield return null;
            // A destroyed source ends the fade.
            if (source == null)
                break;
            t = Mathf.MoveTowards(t, time, Time.deltaTime);
            source.volume = Mathf.Lerp(start, target, t / time);
        }
        if (source != null)
            source.volume = target;
        _volumeFades.Remove(source);
    }

    private static IEnumerator _FadePitch(AudioSource source, float target, float time)
    {
        float start = source.pitch;
        float t = 0;
        while (t < time)
        {
            yield return null;
            if (source == null)
                break;
            t = Mathf.MoveTowards(t, time, Time.deltaTime);
            source.pitch = Mathf.Lerp(start, target, t / time);
        }
        if (source != null)
            source.pitch = target;
        _pitchFades.Remove(source);
    }
}
