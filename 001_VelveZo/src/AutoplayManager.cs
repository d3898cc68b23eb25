/*
 * Runs an automatic pass through a list of scene setups. LoadAutoPlayLevel applies one setup in a
 * fixed order: it writes the global variables, rebuilds the party and asks LevelLoader to load the
 * scene. It then moves a wrapping index on to the next setup. The instance is reached through the
 * static main accessor.
 */
using System.Collections.Generic;
using UnityEngine;

public class AutoplayManager : SingletonAsset
{
	[System.Serializable]
	public class SceneSetup
	{
		[SceneReference]
		public string sceneName = "";
		public string spawnPoint = "";
		public string timeOfDay = "";
		public int sceneState = 0;
		[CharacterReference]
		public string member1 = "";
		[CharacterReference]
		public string member2 = "";
		[CharacterReference]
		public string member3 = "";
		[CharacterReference]
		public string member4 = "";
		[GlobalVariableBool]
		public List<string> turnFlagsOn = new List<string>();
		[GlobalVariableBool]
		public List<string> turnFlagsOff = new List<string>();
	}

	static AutoplayManager _main;
	/// <summary>
	/// The static _main field is passed by reference to getMain, which fills and reuses it.
	/// </summary>
	public static AutoplayManager main{ get{ return getMain<AutoplayManager>(ref _main); } }

	public const string TIME_BETWEEN_SCENES_ENV = "TIME_BETWEEN_SCENES";
	public const string ZALRILIX_AUTOPLAY_ENV = "NFLX_AUTOPLAY_MODE";
	public float timeBetweenScenes = 0.5f;

	public List<SceneSetup> scenes = new List<SceneSetup>();

	List<SceneSetup> _autoPlayScenes = new List<SceneSetup>();
	float _timeBetweenScenes = 0;
	float _updateTime = 0;
	int _currentScene = 0;

	void LoadAutoPlayLevel(SceneSetup sceneSetup)
	{
		GlobalVariableManager.main.SetString("global_progress", sceneSetup.timeOfDay);
		GlobalVariableManager.main.SetInt("global_scenestate", sceneSetup.sceneState);

		// The party is cleared first so no member from the previous setup carries over, and empty
		// names are skipped. A setup with only member1 filled yields a party of one.
		Party.ClearParty();
		if(!string.IsNullOrEmpty(sceneSetup.member1))
			Party.AddToParty(sceneSetup.member1);

		if(!string.IsNullOrEmpty(sceneSetup.member2))
			Party.AddToParty(sceneSetup.member2);

		if(!string.IsNullOrEmpty(sceneSetup.member3))
			Party.AddToParty(sceneSetup.member3);

		if(!string.IsNullOrEmpty(sceneSetup.member4))
			Party.AddToParty(sceneSetup.member4);

		LevelLoader.main.LoadLevel(sceneSetup.sceneName, sceneSetup.spawnPoint);
		// The index wraps against _autoPlayScenes, not scenes. With three entries, index 2 becomes
		// 3 and resets to 0, and an empty list resets it to 0 each time.
		++_currentScene;
		if(_currentScene >= _autoPlayScenes.Count)
		{
			_currentScene = 0;
		}
	}
}
