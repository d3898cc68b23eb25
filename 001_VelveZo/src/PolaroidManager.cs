/*
 * Records which photos have been taken in one static instance, which the static constructor
 * creates and registers for saving under the PolaroidManager key. The static helpers read and
 * update that instance, and the saved state also includes the last photo taken.
 */
using System.Collections.Generic;

using UnityEngine;

public class PolaroidManager : ISaveable
{
	List<string> _photosTaken = new List<string>();
	public static string currentPolaroid = "";

	static PolaroidManager _main = null;
	static PolaroidManager()
	{
		_main = new PolaroidManager();

		SaveUtility.RegisterSaveable("PolaroidManager", _main);
	}

	public string SaveStateToJSON()
	{
		DataHelper savableData = new DataHelper();

		savableData.SetList<string>("photosTaken", _photosTaken);
		savableData.SetValue<string>("currentPhoto", currentPolaroid);

		return savableData.ToJSON();
	}


		public void LoadStateFromJSON(string json)
		{
			DataHelper savableData = new DataHelper(json);

			// Loading replaces the list outright, and a missing currentPhoto falls back to an
			// empty string.
			_photosTaken = savableData.GetList<string>("photosTaken");
		    currentPolaroid = savableData.GetValue<string>("currentPhoto", "");
	}

	public void ResetState()
	{
		currentPolaroid = "";
		_photosTaken.Clear();
	}

	public static void TakePhoto(string photoID, bool notify = true)
	{
        currentPolaroid = photoID;

		// Duplicates are kept. When requested, a notification is shown and destroyed after 8
		// seconds.
		_main._photosTaken.Add (photoID);

		if (notify)
			GameObject.Destroy(((Animator)MainCanvas.main.InstantiateUI(GlobalValueManager.main.photoNotificationPrefab)).gameObject, 8f);
	}

	public static bool GetIsPhotoTaken(string photoID)
	{
		return _main._photosTaken.Contains (photoID);
	}
}
