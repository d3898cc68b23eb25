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
	public static bool isScreenUp;

	public event MessageDelegate onResume;

	void Awake()
	{
		// The game is paused while a note is up, so its audio ignores the listener pause.
		MasterVolumeManager.main.ProcessVoiceAudioSource(noteAudio);
		noteAudio.ignoreListenerPause = true;
	}

	void OnEnable() { isScreenUp = true; }

	void OnDisable() { isScreenUp = false; }

	public void ShowNoteIfFound(string noteID)
	{
		foreach (Note note in notes)
			note.page.SetActive(note.noteID == noteID);
	}

	public void PlayNoteAudioIfFound(string noteID)
	{
		Note note = notes.Find(n => n.noteID == noteID);
		if (note != null && note.audio != null)
		{
			noteAudio.clip = note.audio;
			noteAudio.Play();
		}
	}

	public void OnResume()
	{
		if (onResume != null)
			onResume();
	}
}
