using UnityEngine;

public class LoadProfileButton : MonoBehaviour
{
	public string profileName = "";

	public void Activate()
	{
		SaveUtility.LoadGame(profileName);
	}
}
