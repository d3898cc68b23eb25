using UnityEngine;

public abstract class SingletonBehaviour : MonoBehaviour
{
    private bool _onlyInPlayMode = false;

    /// <summary>
    /// Retrieves the given type of SingletonBehaviour and tries to find one in the scene, or creates one if it can't be found.
    /// </summary>
    /// <typeparam name="T">SingletonBehaviour, or some other class that derives from it.</typeparam>
    /// <param name="main_obj">Reference to the main instance being returned.</param>
    /// <param name="hide">If true, calls Hide on main_obj, otherwise Reveal.</param>
    /// <param name="dontDestroy">If true, does not destroy the main_obj instance on LoadLevel calls.</param>
    protected static T getMain<T>(ref T main_obj, bool hide = true, bool dontDestroy = false, bool onlyInPlay = false) where T : SingletonBehaviour
    {
        // In edit mode a play-only singleton is never found or created.
        if (onlyInPlay && !Application.isPlaying)
            return null;

        if (main_obj == null)
            main_obj = FindObjectOfType<T>();

        if (main_obj == null)
        {
            var singletonObject = new GameObject(typeof(T).ToString());

            main_obj = singletonObject.AddComponent<T>();
            // Only instances created here are marked play-only.
            main_obj._onlyInPlayMode = onlyInPlay;
        }

        // Runs on every access, not only when the instance is created.
        if (hide)
            main_obj.Hide();
        else
            main_obj.Reveal();

        // DontDestroyOnLoad is only valid in play mode, hence the isPlaying check.
        if (dontDestroy && Application.isPlaying)
            GameObject.DontDestroyOnLoad(main_obj.gameObject);

        return main_obj;
    }

    /// <summary>
    /// Retrieves the given type of SingletonBehaviour and instantiates it from the given prefab if none can be found in the scene.
    /// </summary>
    /// <typeparam name="T">SingletonBehaviour, or some other class that derives from it.</typeparam>
    /// <param name="main_obj">Reference to the main instance being returned.</param>
    /// <param name="hide">If true, calls Hide on main_obj, otherwise Reveal.</param>
    /// <param name="dontDestroy">If true, does not destroy the main_obj instance on LoadLevel calls.</param>
    protected static T getMain<T>(ref T main_obj, T prefab, bool hide = true, bool dontDestroy = false, bool onlyInPlay = false) where T : SingletonBehaviour
    {
        if (onlyInPlay && !Application.isPlaying)
            return null;

        if (main_obj == null)
            main_obj = FindObjectOfType<T>();

        if (main_obj == null)
        {
            // The prefab is cloned only when no instance exists in the scene.
            main_obj = Instantiate(prefab) as T;

            if (main_obj == null)
                main_obj = getMain<T>(ref main_obj, hide, false);

            main_obj._onlyInPlayMode = onlyInPlay;
        }

        if (hide)
            main_obj.Hide();
        else
            main_obj.Reveal();

        if (dontDestroy)
            GameObject.DontDestroyOnLoad(main_obj.gameObject);

        return main_obj;
    }

    protected void Reveal()
    {
        gameObject.hideFlags = HideFlags.None;
    }

    protected void Hide()
    {
        gameObject.hideFlags = HideFlags.HideInHierarchy;
    }

    private void OnValidate()
    {
        // Logs whenever a play-only instance is validated outside play mode.
        if (_onlyInPlayMode && !Application.isPlaying)
        {
            Debug.Log("This object '" + gameObject.name + " should not exist in edit mode!");
        }
    }
}
