/*
 * Music object that outlives scene loads and fades itself out on the first load of a different
 * scene. Start moves it to the scene root, marks it DontDestroyOnLoad and subscribes to
 * sceneLoaded. Each load repeats that, skips the scene it started in, and otherwise starts one
 * fade followed by destruction.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(AudioSource))]
public class SimpleMusic : MonoBehaviour
{
    public bool fadeOverMenu = false;
    public float fadeTime = 10f;

    // PRIVATE FIELDS

    private string _startedInLevel = "";
    private bool _fading = false;
    const int FIRST_ACTUAL_SCENE = 3;

    // Use this for initialization

    private void Awake()
    {
        _startedInLevel = SceneManager.GetActiveScene().name;

        MasterVolumeManager.main.ProcessMusicAudioSource(GetComponent<AudioSource>());
    }

    private void Start()
    {
        _startedInLevel = SceneManager.GetActiveScene().name;
        SceneManager.sceneLoaded += OnLevelWasLoadedNew;
        transform.SetParent(null);
        GameObject.DontDestroyOnLoad(gameObject);
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnLevelWasLoadedNew;
    }

    private void OnLevelWasLoadedNew(Scene level, LoadSceneMode mode)
    {
        // Skips the callback once the object has been destroyed.
        if (transform == null)
            return;
        transform.SetParent(null);

        GameObject.DontDestroyOnLoad(gameObject);
        Debug.Log("SimpleMusic: LEVEL LOADED: " + level.name + " current: " + SceneManager.GetActiveScene().name + " started in: " + _startedInLevel);

        // Don't destroy if we're loading the same level we were started in
        if (level.name == _startedInLevel)
            return;

        // Loading the loading scene clears the start scene, so a later load of that first scene
        // also fades the music.
        if (level.name.ToLower() == "loadingscene")
            _startedInLevel = "";

        if (!_fading)
        {
            // Over the menu with fadeOverMenu set, the fade takes the full fadeTime plus one
            // second. Otherwise it takes about a sixth: with the default 10 s, 1.68 s plus 0.1 s.
            if(LevelLoader.main.showMenuOnLoad && level.name.ToLower() == "loadingscene" && fadeOverMenu)
                FadeOutThenDestroy(fadeTime, 1f);
            else
                FadeOutThenDestroy(fadeTime * 0.168f, 0.1f);
        }
    }

    /// <summary>
    /// _fading stops later loads from starting a second fade; destruction is scheduled for the end
    /// of the fade plus destroyDelay.
    /// </summary>
    private void FadeOutThenDestroy(float duration, float destroyDelay = 1f)
    {
        _fading = true;

        if(GetComponent<AudioSource>().isPlaying)
            GetComponent<AudioSource>().Fade(0f, duration);

        Destroy(this.gameObject, duration + destroyDelay);
    }
}
