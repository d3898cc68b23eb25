using UnityEngine;

public class LoadProfileButton : MonoBehaviour
{
	public string profileName = "";

	public void Activate()
	{
		// Profile names from GetProfileNames already end in the user id that LoadGame appends.
		string suffix = "_" + Social.Active.localUser.id;
		SaveUtility.LoadGame(profileName.EndsWith(suffix) ? profileName.Substring(0, profileName.Length - suffix.Length) : profileName);
	}
}
