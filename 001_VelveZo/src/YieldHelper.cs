/*
 * Static wrappers that start and stop coroutines on one shared YieldHelper instance, so code
 * without its own MonoBehaviour can run them, as the sprite fades in UIExtensions do. The instance
 * is fetched through getMain on first use and cached in _main.
 */
using System.Collections;
using UnityEngine;

public class YieldHelper : SingletonBehaviour
{
    private static YieldHelper _main;
    static YieldHelper main
    {
        get
        {
            if (_main == null)
            {
                getMain<YieldHelper>(ref _main, true, true, true);
            }
            return _main;
        }
    }

    /// <summary>
    /// The static methods hide the inherited ones by name, so these private wrappers are how the
    /// instance calls the base MonoBehaviour versions. Coroutines started here belong to the shared
    /// instance.
    /// </summary>
    private Coroutine _StartCoroutine(IEnumerator routine)
    {
        return base.StartCoroutine(routine);
    }

    private void _StopCoroutine(IEnumerator routine)
    {
        base.StopCoroutine(routine);
    }

    private void _StopCoroutine(Coroutine routine)
    {
        base.StopCoroutine(routine);
    }

    public static Coroutine StartCoroutine(IEnumerator routine)
    {
        return main._StartCoroutine(routine);
    }

    public static void StopCoroutine(IEnumerator routine)
    {
        main._StopCoroutine(routine);
    }

    public static void StopCoroutine(Coroutine routine)
    {
        main._StopCoroutine(routine);
    }
}
