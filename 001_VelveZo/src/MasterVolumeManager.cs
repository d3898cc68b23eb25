/*
 * Routes audio into a fixed set of mixer groups and applies the three saved bus volumes (music,
 * sfx, voice) to the master mixer. Volumes are stored as integers in thousandths through
 * SettingToggle. GetVolumeValue turns them back into linear values between 0.0001 and 1, and
 * SetMasterVolume converts those to decibels. Save applies a level and stores it in one step, and
 * Init just reapplies the stored levels. The Process and Attach methods reassign an AudioSource's
 * output group by matching words in its current group's lowercase name, and send sources with no
 * group to masterSfxMixer.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Video;

public class MasterVolumeManager : SingletonAsset
{
	public const string MASTER_CHANNEL = "master";

	public const string MUSIC_CHANNEL = "music";

	public const string VOICE_CHANNEL = "voice";

	public const string SFX_CHANNEL = "sfx";

	public const string SFX_GAME_CHANNEL = "game";

	public const string SFX_MENU_CHANNEL = "menu";

	public const string SFX_RADIO_CHANNEL = "radio";

	public const string SFX_GLOBAL_CHANNEL = "global";

	/// <summary>
	/// Scale for reading stored thousandths: a stored 750 * 0.001 gives 0.75.
	/// </summary>
	private const float MIN_MODIFIER = 0.001f;

	/// <summary>
	/// Scale for storing: 0.75 * 1000 gives 750 after the int cast.
	/// </summary>
	private const float MAX_MODIFIER = 1000f;

	/// <summary>
	/// Converts linear gain to decibels: 20 * log10(0.5) is about -6.02 dB.
	/// </summary>
	private const float VOLUME_LOGMODIFIER = 20f;

	/// <summary>
	/// The lower clamp keeps Log10 away from zero; 0.0001 maps to 20 * -4 = -80 dB, the quietest
	/// level GetVolumeValue can produce.
	/// </summary>
	public const float SLIDER_MIN_VALUE = 0.0001f;

	public const float SLIDER_MAX_VALUE = 1f;

	/// <summary>
	/// Each key is used both as the SettingToggle key and as the exposed mixer parameter name in
	/// SetMasterVolume.
	/// </summary>
	public string masterMusicKey;

	public string masterSFXKey;

	public string masterVoiceKey;

	public AudioMixerGroup globalMusicMixer;

	public AudioMixerGroup globalVoiceMixer;

	public AudioMixerGroup globalSFXMixer;

	public AudioMixerGroup sfxMenu;

	public AudioMixerGroup sfxGame;

	public AudioMixerGroup sfxRadio;

	public AudioMixerGroup masterSfxMixer;

	public AudioMixerGroup masterMusicMixer;

	public AudioMixerGroup masterVoiceMixer;

	public AudioMixerGroup masterMixer;

	private static MasterVolumeManager _main;

	public static MasterVolumeManager main
	{
		get
		{
			// Resolved through getMain on first access and cached; if that returns null, the
			// lookup is tried again on the next access.
			if (_main == null)
			{
				_main = getMain(ref _main);
			}
			return _main;
		}
	}

	public void Init()
	{
		RestoreVolumeSettings();
	}

	public void RestoreVolumeSettings()
	{
		SetMasterVolume(masterMusicKey, GetVolumeValue("music"));
		SetMasterVolume(masterSFXKey, GetVolumeValue("sfx"));
		SetMasterVolume(masterVoiceKey, GetVolumeValue("voice"));
	}

	public void SetMasterVolume(string volumeKey, float volumeValue)
	{
		// GetVolumeValue clamps to at least 0.0001 so this log stays finite; a value of 1 gives 0
		// dB.
		masterMixer.audioMixer.SetFloat(volumeKey, Mathf.Log10(volumeValue) * VOLUME_LOGMODIFIER);
	}

	public float GetVolumeValue(string channel)
	{
		// Channel names other than the three fall through with this value, which the clamp leaves
		// at 0.001.
		float volume = 0.001f;
		switch (channel)
		{
		case "music":
			// The default 1000 means full volume (1.0, 0 dB) when nothing has been saved; a stored
			// 250 reads back as 0.25.
			volume = (float)SettingToggle.GetIntSetting(masterMusicKey, 1000) * MIN_MODIFIER;
			break;
		case "sfx":
			volume = (float)SettingToggle.GetIntSetting(masterSFXKey, 1000) * MIN_MODIFIER;
			break;
		case "voice":
			volume = (float)SettingToggle.GetIntSetting(masterVoiceKey, 1000) * MIN_MODIFIER;
			break;
		}
		// Stored values above 1000, or at or below zero, are pulled into the slider range; for
		// example, 0 becomes 0.0001.
		return Mathf.Clamp(volume, SLIDER_MIN_VALUE, SLIDER_MAX_VALUE);
	}

	/// <summary>
	/// Applies the level to the mixer at once and persists it; a channel other than "music", "sfx"
	/// or "voice" does nothing.
	/// </summary>
	public void Save(string channel, float volumeValue)
	{
		if (!(channel == "music"))
		{
			if (channel == "sfx")
			{
				SetMasterVolume(masterSFXKey, volumeValue);
				// The cast truncates, so 0.4567 is stored as 456 and restores as 0.456.
				SettingToggle.SetIntSetting(masterSFXKey, (int)(volumeValue * MAX_MODIFIER));
			}
			else if (channel == "voice")
			{
				SetMasterVolume(masterVoiceKey, volumeValue);
				SettingToggle.SetIntSetting(masterVoiceKey, (int)(volumeValue * MAX_MODIFIER));
			}
		}
		else
		{
			SetMasterVolume(masterMusicKey, volumeValue);
			SettingToggle.SetIntSetting(masterMusicKey, (int)(volumeValue * MAX_MODIFIER));
		}
	}

	/// <summary>
	/// Each call adds another AudioSource to the video's object, routes it to masterSfxMixer and
	/// makes it the output for audio track 0.
	/// </summary>
	public void AddVideoPlayerToSFXChannel(VideoPlayer videoPlayer)
	{
		AudioSource audioSource = videoPlayer.gameObject.AddComponent<AudioSource>();
		audioSource.outputAudioMixerGroup = masterSfxMixer;
		videoPlayer.audioOutputMode = VideoAudioOutputMode.AudioSource;
		videoPlayer.SetTargetAudioSource(0, audioSource);
	}

	public void CheckAndProcessAudioSources()
	{
		// includeInactive also reaches sources on disabled objects, so they are routed before they
		// are ever enabled.
		AudioSource[] audioSources = Object.FindObjectsOfType<AudioSource>(includeInactive: true);
		for (int i = 0; i < audioSources.Length; i++)
		{
			ProcessAudioSource(audioSources[i]);
		}
	}

	public void ProcessAudioSource(AudioSource audioSource)
	{
		if (audioSource != null)
		{
			// A source with no group goes to the sfx master and skips the name checks.
			if (audioSource.outputAudioMixerGroup == null)
			{
				audioSource.outputAudioMixerGroup = masterSfxMixer;
				return;
			}
			// Routing tests substrings of the lowercase group name in the order sfx, music, voice;
			// for example, "Music_Ambient" becomes globalMusicMixer.
			string mixerName = audioSource.outputAudioMixerGroup.name.ToLower();
			if (mixerName.Contains("sfx"))
			{
				AssignSFXReference(audioSource, mixerName);
			}
			else if (mixerName.Contains("music"))
			{
				audioSource.outputAudioMixerGroup = globalMusicMixer;
			}
			else if (mixerName.Contains("voice"))
			{
				audioSource.outputAudioMixerGroup = globalVoiceMixer;
			}
			// Checked after the others, so a group named exactly "master" in any case is
			// redirected to masterSfxMixer.
			if (mixerName.Equals("master"))
			{
				audioSource.outputAudioMixerGroup = masterSfxMixer;
			}
		}
	}

	/// <summary>
	/// Handles only null groups and sfx-named groups; every other group is left as it is.
	/// </summary>
	public void ProcessSFXAudioSource(AudioSource audioSource)
	{
		if (audioSource != null)
		{
			if (audioSource.outputAudioMixerGroup == null)
			{
				audioSource.outputAudioMixerGroup = masterSfxMixer;
				return;
			}
			string mixerName = audioSource.outputAudioMixerGroup.name.ToLower();
			if (mixerName.Contains("sfx"))
			{
				AssignSFXReference(audioSource, mixerName);
			}
		}
	}

	/// <summary>
	/// Picks the sfx subgroup by the first of game, menu, radio or global found in the name; an sfx
	/// name with none of these keeps its group.
	/// </summary>
	private void AssignSFXReference(AudioSource audioSource, string mixerName)
	{
		if (mixerName.Contains("game"))
		{
			audioSource.outputAudioMixerGroup = sfxGame;
		}
		else if (mixerName.Contains("menu"))
		{
			audioSource.outputAudioMixerGroup = sfxMenu;
		}
		else if (mixerName.Contains("radio"))
		{
			audioSource.outputAudioMixerGroup = sfxRadio;
		}
		else if (mixerName.Contains("global"))
		{
			audioSource.outputAudioMixerGroup = globalSFXMixer;
		}
	}

	public void ProcessMusicAudioSource(AudioSource audioSource)
	{
		// Takes over sources that have no group or a music-named group; other routes are left
		// alone.
		if (audioSource != null && (audioSource.outputAudioMixerGroup == null || (audioSource.outputAudioMixerGroup != null && audioSource.outputAudioMixerGroup.name.ToLower().Contains("music"))))
		{
			audioSource.outputAudioMixerGroup = globalMusicMixer;
		}
	}

	public void ProcessVoiceAudioSource(AudioSource audioSource)
	{
		if (audioSource != null && (audioSource.outputAudioMixerGroup == null || (audioSource.outputAudioMixerGroup != null && audioSource.outputAudioMixerGroup.name.ToLower().Contains("voice"))))
		{
			audioSource.outputAudioMixerGroup = globalVoiceMixer;
		}
	}

	/// <summary>
	/// The new source is routed to group and then normalised by the matching Process method. A
	/// group whose name contains none of music, sfx or voice is kept, and a null group becomes
	/// masterSfxMixer.
	/// </summary>
	public AudioSource AttachAudioSource(GameObject go, AudioMixerGroup group)
	{
		AudioSource audioSource = go.AddComponent<AudioSource>();
		audioSource.outputAudioMixerGroup = group;
		if (audioSource.outputAudioMixerGroup != null)
		{
			string mixerName = audioSource.outputAudioMixerGroup.name.ToLower();
			if (mixerName.Contains("music"))
			{
				ProcessMusicAudioSource(audioSource);
			}
			else if (mixerName.Contains("sfx"))
			{
				ProcessSFXAudioSource(audioSource);
			}
			else if (mixerName.Contains("voice"))
			{
				ProcessVoiceAudioSource(audioSource);
			}
		}
		else
		{
			audioSource.outputAudioMixerGroup = masterSfxMixer;
		}
		return audioSource;
	}

	public void ProcessGameObject(GameObject go)
	{
		// GetComponent returns only the first AudioSource on go; a missing one is absorbed by the
		// null check in ProcessAudioSource.
		ProcessAudioSource(go.GetComponent<AudioSource>());
	}
}
