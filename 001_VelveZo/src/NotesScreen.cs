using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows one collected note over the game, with its read-out audio. StaticScriptCommands.UnlockNote
/// pauses the game while the screen is up and gives it back on onResume.
/// </summary>
public class NotesScreen : MonoBehaviour
{
	[System.Serializable]
	public class Note
	{
		public string noteID = "";
		public GameObject page;
		public AudioClip audio;
	}

	public List<Note> notes = new List<Note>();
	public AudioSource noteAudio;

	/// <summary>
	/// True while a notes screen is enabled; the player's own update stops meanwhile.
	/// </summary>
	public static bool isScreenUp { get { return _screensUp > 0; } }

	static int _screensUp = 0;

	public event MessageDelegate onResume;

	bool _resumed = false;

	void Awake()
	{
		// The game is paused while a note is up, so its audio ignores the listener pause.
		if (noteAudio != null)
		{
			MasterVolumeManager.main.ProcessVoiceAudioSource(noteAudio);
			noteAudio.ignoreListenerPause = true;
		}
	}

	void OnEnable()
	{
		_screensUp++;
	}

	void OnDisable()
	{
		_screensUp--;
	}

	/// <summary>
	/// Only the page of the matching note is shown; an unknown id shows none.
	/// </summary>
	public void ShowNoteIfFound(string noteID)
	{
		foreach (Note note in notes)
		{
			if (note.page != null)
			{
				note.page.SetActive(note.noteID == noteID);
			}
		}
	}

	public void PlayNoteAudioIfFound(string noteID)
	{
		Note note = notes.Find(n => n.noteID == noteID);
		if (note != null && note.audio != null && noteAudio != null)
		{
			noteAudio.clip = note.audio;
			noteAudio.Play();
		}
	}

	/// <summary>
	/// Raised once; further presses while the screen fades out are ignored.
	/// </summary>
	public void OnResume()
	{
		if (_resumed)
			return;

		_resumed = true;
		if (onResume != null)
			onResume();
	}
}
