/*
 * Jumps to a scene. It writes the chosen progress, scene state, flags and party into global state,
 * closes the pause menu, and loads the scene at a spawn point.
 */
using System.Collections.Generic;
using UnityEngine;

public class JumpToSceneButton : MonoBehaviour
{
	[SceneReference]
	public string sceneName = "";

	public string spawnPoint = "";

	public string timeOfDay = "";

	[CharacterReference]
	public string member1 = "";

	[CharacterReference]
	public string member2 = "";

	[CharacterReference]
	public string member3 = "";

	[CharacterReference]
	public string member4 = "";

	public int sceneState;

	[GlobalVariableBool]
	public List<string> turnFlagsOn = new List<string>();

	[GlobalVariableBool]
	public List<string> turnFlagsOff = new List<string>();

	/// <summary>
	/// Sets progress, scene state and flags, then rebuilds the party from the non-empty member slots
	/// before resuming and loading, so the new scene starts with these values.
	/// </summary>
	public void Activate()
	{
		// Written even when empty, so an empty timeOfDay replaces any earlier progress value.
		GlobalVariableManager.main.SetString("global_progress", timeOfDay);
		GlobalVariableManager.main.SetInt("global_scenestate", sceneState);
		foreach (string flag in turnFlagsOn)
		{
			GlobalVariableManager.main.SetFlag(flag, true);
		}
		// The off list runs after the on list, so a flag in both lists ends up false.
		foreach (string flag in turnFlagsOff)
		{
			GlobalVariableManager.main.SetFlag(flag, false);
		}
		// Members are added in slot order and empty slots are skipped; with all four empty, the
		// party stays cleared.
		Party.ClearParty();
		if (!string.IsNullOrEmpty(member1))
		{
			Party.AddToParty(member1);
		}
		if (!string.IsNullOrEmpty(member2))
		{
			Party.AddToParty(member2);
		}
		if (!string.IsNullOrEmpty(member3))
		{
			Party.AddToParty(member3);
		}
		if (!string.IsNullOrEmpty(member4))
		{
			Party.AddToParty(member4);
		}
		// Needs a PauseMenu on this object or a parent; without one, this throws before the level
		// loads.
		GetComponentInParent<PauseMenu>().OnResume();
		LevelLoader.main.showMenuOnLoad = false;
		LevelLoader.main.beginSceneOnLoad = true;
		LevelLoader.main.LoadLevel(sceneName, spawnPoint, null);
	}
}
