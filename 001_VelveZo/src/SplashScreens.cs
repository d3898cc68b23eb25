using UnityEngine;

/// <summary>
/// Driver of the "SplashScreen" scene, where the game starts and returns when it is unloaded.
/// Loads the default profile, which brings up the main menu, and applies the saved volumes.
/// </summary>
public class SplashScreens : MonoBehaviour
{
	void Start()
	{
		SaveUtility.LoadGame(GlobalValueManager.main.defaultSaveKey);
		MasterVolumeManager.main.Init();
	}

	/// <summary>
	/// The signed-in user changed: back to the splash scene, which loads the new user's profile.
	/// </summary>
	public static void UserChanged()
	{
		SaveUtility.UnloadGame();
	}
}
