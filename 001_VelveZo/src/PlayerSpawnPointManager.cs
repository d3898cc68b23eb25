using UnityEngine;

/// <summary>
/// Finds the player spawn points of the loaded scenes by name.
/// </summary>
public class PlayerSpawnPointManager
{
	private static PlayerSpawnPointManager _main = null;
	public static PlayerSpawnPointManager main
	{
		get
		{
			if (_main == null)
			{
				_main = new PlayerSpawnPointManager();
			}
			return _main;
		}
	}

	/// <summary>
	/// The active spawn point with this spawnPointName, or null if there is none.
	/// </summary>
	public PlayerSpawnPoint GetSpawnPoint(string spawnPointName)
	{
		foreach (PlayerSpawnPoint spawn in Object.FindObjectsOfType<PlayerSpawnPoint>())
		{
			if (spawn.spawnPointName == spawnPointName)
			{
				return spawn;
			}
		}
		return null;
	}

	/// <summary>
	/// The spawn point marked isDefault, else the one named by GlobalValueManager's
	/// defaultSpawnPoint; null if neither is in the scene.
	/// </summary>
	public PlayerSpawnPoint FindMainSpawnPoint()
	{
		foreach (PlayerSpawnPoint spawn in Object.FindObjectsOfType<PlayerSpawnPoint>())
		{
			if (spawn.isDefault)
			{
				return spawn;
			}
		}
		return GetSpawnPoint(GlobalValueManager.main.defaultSpawnPoint);
	}
}
