using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Contains the text and audio clip for a <see cref="DialogLine"/> in another language.
/// </summary>
[System.Serializable]
public class LineTranslation
{
	/// <summary>
	/// FormerlySerializedAs keeps data saved under the old field names when the fields are renamed.
	/// </summary>
	[FormerlySerializedAs("language")]
	public SystemLanguage lng = SystemLanguage.English;
	public string text = "";
	[FormerlySerializedAs("audioResourcePath")]
	public string clp = "";
	public AudioClip eclp;
	[FormerlySerializedAs("volumeMultiplier")]
	public float vol = 1;

	/// <summary>
	/// The path is built from the language, e.g. French with clip "a1" gives
	/// "DialogClips/French/a1".
	/// </summary>
	public string fullAudioPath { get{ return "DialogClips/" + lng.ToString() + "/" + clp; } }

	public LineTranslation(SystemLanguage lang, string txt, string audioPath="")
	{
		lng = lang;
		text = txt;
		clp = audioPath;
	}
}
