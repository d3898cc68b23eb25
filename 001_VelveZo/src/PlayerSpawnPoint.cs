/*
 * Marks where the player enters a scene. Spawn places a player instance at the enterFrom transform
 * when one is set, and otherwise at this point. It then walks the player to this point with
 * control and interactions off. A point flagged isDefault acts as a fallback: three seconds after
 * starting, if no player exists while LevelLoader expects a spawn, it spawns at the manager's main
 * spawn point.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using VelveZo.Navigation2D;

[ExecuteInEditMode]
public class PlayerSpawnPoint : Trigger
{
	public string spawnPointName = "";
	public bool isDefault;

	public Transform enterFrom;
	
	PlayerCharacter _characterRef;
	public PlayerCharacter characterRef { get { return _characterRef; } }

	IEnumerator Start()
	{
		if (isDefault)
		{
			yield return new WaitForSeconds(3.0f);
			// ExecuteInEditMode also runs Start in the editor, so the isPlaying check keeps edit
			// mode from spawning anything.
			if (Application.isPlaying && PlayerCharacter.main == null && LevelLoader.main.beginSceneOnLoad)
			{
				Debug.Log("Choosing default spawnPoint.");
				PlayerSpawnPoint spawn = PlayerSpawnPointManager.main.FindMainSpawnPoint();
				if (spawn != null)
				{
					spawn.Spawn(GlobalValueManager.main.playerCharacterPrefab);
				}
				DelayedStartTrigger.TriggerAll();
			}
		}
	}

	void Update()
	{
	}
	
	public void Spawn(PlayerCharacter characterPrefab)
	{
		// Each spawn point creates at most one character; later calls do nothing while that
		// instance exists.
		if (_characterRef == null)
		{
			Vector3 spawnPos = transform.position;
			if (enterFrom != null)
			{
				spawnPos = enterFrom.position;
			}
			_characterRef = Instantiate(characterPrefab, spawnPos, transform.rotation);
			_characterRef.FaceDirection(transform.forward);
			
			StaticScriptCommands.SpawnParty(transform, true);
			
			TriggerUsed(TriggerState.Entered);

			if (enterFrom != null)
			{
				StartCoroutine(_CharacterRunTo());
			}
		}
	}

	IEnumerator _CharacterRunTo()
	{
		// Moves PlayerCharacter.main rather than the instance just created, and disables control
		// until its movement stops.
		if (PlayerCharacter.main == null)
		{
			yield break;
		}

		PlayerCharacter.main.SetEnabled(false);
		Interactable.EnableGlobalUse(false);

		PlayerCharacter.main.SetDestination(transform.position, false, NavMeshSurfaceType.Any);
		while (PlayerCharacter.main.isMoving)
		{
			yield return null;
		}

		PlayerCharacter.main.SetEnabled(true);
		Interactable.EnableGlobalUse(true);
	}
}
