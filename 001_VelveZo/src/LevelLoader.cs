/*
 * Persistent singleton that moves the game between scenes and remembers the target scene and spawn
 * point for saving. LoadLevel starts one coroutine that runs a LevelLoadSequence's hooks around a
 * staging scene and autosaves. It then loads the target from a per-scene asset bundle or by name,
 * and holds activation until the sequence's finish hook ends. Last, it spawns the player or opens
 * the main menu. While this runs, the static _blockLoadCalls flag is set, and ExecuteAfterLoad
 * queues callbacks that fire once when the flag clears.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using MiniJSON;
using UnityEngine.SceneManagement;
using Amazon.DynamoDBv2.Model;
using Oxenfree.Shared;
using VelveZo.Navigation2D;
using VelveZo.CameraChain;
using System;

public class LevelLoader : SingletonBehaviour, ISaveable
{
	public static System.Action	LevelLoadingChanged;
	
	static public LevelLoader main
	{
		get
		{ 
			return getMain<LevelLoader>(ref _main, false, true, false);
		}
	}
	
	public static bool			isInit
	{
		get
		{
			return _main != null;
		}
	}
	
	/// <summary>
	/// Reads the same static flag as blockLoadCalls, so it reports whether any load is running, not
	/// only one on this instance.
	/// </summary>
	public bool					isLoading
	{
		get
		{
			return _blockLoadCalls;
		}
	}
	
	public float				loadProgress { get { return _loadProgress; } }
	
	
	public string savedScene { get { return _savedScene; } }
	
	private string _savedScene = "";

	public string savedSpawnPoint { get { return _savedSpawnPoint; } }
	
	private string _savedSpawnPoint = "";

	public bool beginSceneOnLoad = true;

	public bool autosaveEnabled = true;

	public bool showMenuOnLoad;

	private const int FIRST_ACTUAL_SCENE = 3;
	private AssetBundle sceneAssetBundle;

	
	private void Awake()
	{
		// A second LevelLoader arriving with a later scene destroys itself, so the first one stays
		// the only registered saveable and scene-load listener.
		if (_main != null)
		{
			Destroy(gameObject);
			return;
		}
		
		_main = this;
		
		// Defaults are set before registering with SaveUtility, so a save loaded afterwards can
		// overwrite them through LoadStateFromJSON.
		ResetState();
		
		SaveUtility.RegisterSaveable("LevelLoader", this);
		DontDestroyOnLoad(gameObject);
        SceneManager.sceneLoaded += OnLevelWasLoadedNew;
	}
	
	private void OnDestroy()
	{
        SceneManager.sceneLoaded -= OnLevelWasLoadedNew;
	}
	
	private void OnLevelWasLoadedNew(Scene level, LoadSceneMode mode)
	{
		if (transform == null)
		{
			return;
		}

		MasterVolumeManager.main.CheckAndProcessAudioSources();

		DontDestroyOnLoad(gameObject);
		Debug.Log("LevelLoader: LEVEL LOADED: " + level.name + " current: " + SceneManager.GetActiveScene().name);

		// Any scene whose name contains "load", such as the staging scene, triggers unloading
		// unused assets and a full garbage collection.
		if (level.name.ToLower().Contains("load"))
		{
			Resources.UnloadUnusedAssets();
			System.GC.Collect();
			PlayerCharacter.lastTimeUnloadedAssets = Time.time;
		}
		
		if (LevelLoadingChanged != null)
		{
			LevelLoadingChanged.Invoke();
		}
	}


	public Coroutine LoadLevel(string sceneName, string spawnPoint = "", LevelLoadSequence loadSequence = null)
	{
		_currentLoad = StartCoroutine(LoadSceneSequence(sceneName, spawnPoint, loadSequence));
		return _currentLoad;
	}


	/// <summary>
	/// Loads whatever scene and spawn point are currently saved, either the defaults or values
	/// restored from a save.
	/// </summary>
	public Coroutine LoadFirstLevel()
	{
		return LoadLevel(_savedScene, _savedSpawnPoint, new FadingLoadSequence());
	}


	private bool LoadPreLevel(string level)
	{
		if (!string.IsNullOrEmpty(level))
		{
			SceneManager.LoadScene(level);
			return true;
		}

		return false;
	}
	
	
	public static bool blockLoadCalls
	{
		get
		{
			return _blockLoadCalls;
		}
	}
	
	private static bool _blockLoadCalls = false;
	
	/// <summary>
	/// Runs the callback at once when no load is active; otherwise it joins onAfterLoad, which
	/// LoadSceneSequence invokes and clears at the very end of the load.
	/// </summary>
	public static void ExecuteAfterLoad(MessageDelegate func)
	{
		if (func != null)
		{
			if (_blockLoadCalls)
			{
				onAfterLoad += func;
			}
			else
			{
				func();
			}
		}
	}
	
	private static event MessageDelegate onAfterLoad = null;
	
	float				_loadProgress;
	
	public static LevelLoader _main = null;

	private IEnumerator LoadSceneSequence(string sceneName, string spawnPoint, LevelLoadSequence loadSequence)
	{
		_loadProgress = 0.0f;
		Debug.Log("BEGIN LOADING SCENE: " + sceneName);

		bool downloadData = false;
		try
		{
			// Checked first, while the previous scene is still active, so that leaving the splash
			// scene never triggers the friends' choices download.
			downloadData = ( !SceneManager.GetActiveScene().name.ToLower().Contains("splash") && 
                ( !SocialDBTable.instance.choice1.locked || !SocialDBTable.instance.choice2.locked || !SocialDBTable.instance.choice3.locked ) );
		}
		catch (System.Exception e)
		{
			Debug.LogError("Error downloading data! " + e.Message + "\n" + e.StackTrace);
		}

        _blockLoadCalls = true;

		if (LevelLoadingChanged != null)
		{
			LevelLoadingChanged.Invoke();
		}
		
		// Stored before the autosave below, so the save records the destination scene and spawn
		// point rather than the scene being left.
		_savedScene = sceneName;
		_savedSpawnPoint = spawnPoint;
		
		if (loadSequence == null)
		{
			loadSequence = new FadingLoadSequence();
		}

		yield return null;

		yield return StartCoroutine(loadSequence.OnPreLoad());

		yield return null;

		// Resets pause state that a menu may have left, so the WaitForSeconds calls below advance.
		Time.timeScale = 1.0f;
		AudioListener.pause = false;

		SocialInitExtention.InitSocial(null);
        if (Social.localUser != null && downloadData)
		{
            Social.Active.Authenticate(Social.localUser, (bool success) =>
				{
					if (success)
					{
						SocialDBTable.instance.LoadRemoteChoicesFromFriends();
					}
				});
		}

		// LoadScene only switches scenes on the next frame, so the yields after it let the staging
		// scene come up before OnStartLoad.
		LoadPreLevel(loadSequence.stagingLevel);

		yield return null;
		
		yield return new WaitForSeconds(0.25f);
		
		yield return null;

		yield return StartCoroutine(loadSequence.OnStartLoad());
		
		yield return new WaitForSeconds(0.1f);

		yield return null;

		if (autosaveEnabled && beginSceneOnLoad)
		{
			SaveUtility.SpawnSaveAnim();
			yield return WaitForUnscaledSeconds.Wait(0.5f);
			SaveUtility.SaveGame();
		}

		// Searched for after the staging scene is loaded, so it finds the load screen inside that
		// scene.
		LoadScreen loadScreen = FindObjectOfType<LoadScreen>();

		_loadProgress = 0.85f;
		if (loadScreen != null)
		{
			loadScreen.Setup(sceneName);
			yield return StartCoroutine(loadScreen.OnPreLoad());
		}
		else
		{
			Debug.LogWarning("LoadScreen behaviour not found");
		}

		Debug.Log("Preload complete, beginning actual scene load: " + sceneName);
		
		Application.backgroundLoadingPriority = ThreadPriority.High;
		AsyncOperation asyn = null;
		// The bundle file name is the lowercased scene name with hyphens turned into underscores,
		// e.g. "Forest-Camp" becomes StreamingAssets/AssetBundles/forest_camp.
		string assetBundleName = sceneName.ToLower();
        if (assetBundleName.Contains("-"))
		{
			assetBundleName = assetBundleName.Replace("-", "_");
		}
		if (sceneAssetBundle != null)
		{
			// Unload(false) drops the previous bundle but leaves objects already loaded from it in
			// memory.
			sceneAssetBundle.Unload(false);
			sceneAssetBundle = null;
		}
		
		var sceneAssetBundleAsync = AssetBundle.LoadFromFileAsync(Path.Combine(Application.streamingAssetsPath, Path.Combine("AssetBundles", assetBundleName)));
		while (!sceneAssetBundleAsync.isDone)
		{
			yield return null;
		}
		sceneAssetBundle = sceneAssetBundleAsync.assetBundle;
		_loadProgress = 0.99f;
		if (sceneAssetBundle != null)
		{
			var allScenePaths = sceneAssetBundle.GetAllScenePaths();
			if (allScenePaths.Length > 0)
			{
				// Only the bundle's first scene path is loaded; if no bundle file loads, the scene
				// is loaded by name from the build instead.
				asyn = SceneManager.LoadSceneAsync(allScenePaths[0]);
			}
			else
			{
				Debug.LogError("LevelLoader.LoadSceneSequence: Asset Bundle has no scene paths for = " + assetBundleName);
			}
		}
		else
		{
			asyn = SceneManager.LoadSceneAsync( sceneName );
		}

		_loadProgress = 0.95f;
		asyn.priority = 100;
		// With activation disallowed, Unity halts progress at 0.9, so the loops below wait for
		// "loaded but not yet shown".
		asyn.allowSceneActivation = false;
		
		while (asyn.progress < 0.9f)
		{
			yield return null;
		}

		Debug.Log("Waiting again...");
		
		while (asyn.progress < 0.9f)
		{
			yield return null;
		}

		Debug.Log("Beginning Post-Load");

		if (loadScreen != null)
		{
			yield return StartCoroutine(loadScreen.OnPostLoad());
		}

		Debug.Log("Post-Load complete");

		yield return null;
		
		yield return new WaitForSeconds(0.25f);
		
		yield return null;
		
		_loadProgress = 1.1f;

		// The static holdLoad flag lets other code pause the load at this point, before
		// OnFinishLoad and scene activation.
		if(holdLoad)
		{
			Debug.LogError("Holding load....");
			
			while(holdLoad)
			{
				yield return null;
			}

			Debug.LogError("Resuming load.");
		}

		Debug.Log("OnFinishLoad...");

		yield return StartCoroutine(loadSequence.OnFinishLoad ());

		Debug.Log("OnFinishLoad Complete, ACTIVATING SCENE");

		asyn.allowSceneActivation = true;
		
		Debug.Log("SCENE ACTIVATED");
		
		// When useBuffer is set, extra frames are waited around the progress loop and before
		// OnPostLoad; it is set back to true below, so clearing it affects only the next load.
		if (useBuffer)
		{
			yield return null;
			
			while(asyn != null && asyn.progress < 1.0f)
			{
				yield return null;
			}
			
			yield return null;
		}
		else
		{
			// Wait until the asynchronous scene fully loads				
			while (asyn != null && asyn.progress < 1.0f)
			{
				yield return null;
			}
		}

		Debug.Log("Buffer complete");
		
		if (beginSceneOnLoad)
		{
			Debug.Log("Beginning scene");
			BeginScene();
		}
		else
		{
			Debug.Log("Beginning main menu");
			// The menu is placed at (10000, 10000, 0), far from the scene's own content.
			MainMenu instance = Instantiate(GlobalValueManager.main.mainMenu);
			instance.transform.position = new Vector3(10000, 10000, 0);

			CameraRig[] rigs = FindObjectsOfType<CameraRig>();
			foreach(CameraRig rig in rigs)
			{
				// Prefers a rig tied to the saved spawn point; if none makes a rig current, the
				// first rig flagged useAsMenuBG is cut to.
				if (rig.useAsMenuBGForSpawn != null && rig.useAsMenuBGForSpawn.spawnPointName == main.savedSpawnPoint)
				{
					rig.CutTo();
					break;
				}
			}

			if (CameraRig.current == null)
			{
				foreach(CameraRig rig in rigs)
				{
					if(rig.useAsMenuBG)
					{
						rig.CutTo();
						break;
					}
				}
			}
		}
		
		Debug.Log("Scene ready, waiting...");
		
		if (useBuffer)
		{
			yield return null;
			
			yield return new WaitForSeconds(0.15f);

			yield return null;
		}
		useBuffer = true;
		
		Debug.Log("OnPostLoad");
		yield return StartCoroutine(loadSequence.OnPostLoad ());

		// Cleared before the queued callbacks run, so a callback calling ExecuteAfterLoad runs
		// immediately instead of being queued and discarded.
		_blockLoadCalls = false;
		
		Debug.Log("onAfterLoad");
		if (onAfterLoad != null)
		{
			onAfterLoad();
			onAfterLoad = null;
		}
		
		Debug.Log("DONE LOADING!");
		
		if (LevelLoadingChanged != null)
		{
			LevelLoadingChanged.Invoke();
		}
	}

	public static bool useBuffer = true;
	
	public static bool holdLoad = false;
	
	Coroutine			_currentLoad;
	
	/// <summary>
	/// Clears the loading flag, but callbacks already queued in onAfterLoad stay queued until a
	/// later load completes.
	/// </summary>
	public void StopCurrentLoad()
	{
		if (_currentLoad != null)
		{
			StopCoroutine(_currentLoad);
			_currentLoad = null;
			_blockLoadCalls = false;
		}
	}
	
	public void BeginScene()
	{
		// A missing spawn point only logs; DelayedStartTrigger.TriggerAll still runs either way.
		PlayerSpawnPoint spawnPoint = PlayerSpawnPointManager.main.GetSpawnPoint(_savedSpawnPoint);
		if (spawnPoint != null)
		{
			spawnPoint.Spawn(GlobalValueManager.main.playerCharacterPrefab);
		}
		else
		{
			Debug.Log("SPAWN NOT FOUND: " + _savedSpawnPoint);
		}

		DelayedStartTrigger.TriggerAll();
	}

	public string SaveStateToJSON()
	{
		DataHelper store = new DataHelper();
		
		store.SetValue<string>("scene", _savedScene);
		store.SetValue<string>("spawn", _savedSpawnPoint);
		
		return Json.Serialize(store.data);
	}
	
	/// <summary>
	/// A missing "spawn" key yields "default"; if no default scene is configured, the stored scene
	/// is ignored and "default" is used.
	/// </summary>
	public void LoadStateFromJSON(string json)
	{
		DataHelper store = new DataHelper( Json.Deserialize(json) as Dictionary<string, object> );
		
		if (GlobalValueManager.main.defaultScene != null)
		{
			_savedScene = store.GetValue<string>("scene", GlobalValueManager.main.defaultScene);
		}
		else
		{
			Debug.LogError("NO DEFAULT SCENE");
			_savedScene = "default";
		}
		
		_savedSpawnPoint = store.GetValue<string>("spawn", "default");
	}
	
	public void ResetState()
	{
		_savedScene = GlobalValueManager.main.defaultScene;
		_savedSpawnPoint = GlobalValueManager.main.defaultSpawnPoint;
	}
}
