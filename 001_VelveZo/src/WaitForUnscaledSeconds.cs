/*
 * Waits a number of real seconds, ignoring Time.timeScale, by starting a counting coroutine
 * through YieldHelper and returning it for the caller to yield on.
 */
using UnityEngine;
using System.Collections;

public class WaitForUnscaledSeconds {
    public static Coroutine Wait(float amount) {
        return YieldHelper.StartCoroutine(_Wait(amount));
    }

    private static IEnumerator _Wait(float amount) {
        // The first frame's delta counts at once, so an amount of 0 or less finishes without
        // yielding.
        for(float t = Time.unscaledDeltaTime; t < amount; t += Time.unscaledDeltaTime) {
            yield return null;
        }
    }
}
