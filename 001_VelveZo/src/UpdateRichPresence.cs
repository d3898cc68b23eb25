/*
 * Starts the social layer shortly after scene start and maps presence keys to localized text.
 * Start yields a frame, waits one second and yields another frame before calling InitSocial, then
 * SetPresence, whose body calls InitSocial with null.
 */
using System.Collections;
using SELTEZA.CloudMessaging;
using UnityEngine;
using Oxenfree;

public class UpdateRichPresence : MonoBehaviour
{
	/// <summary>
	/// Key handed to SetPresence at Start; the same keys appear in GetSteamString.
	/// </summary>
	public string presenceString = "on_island";

	private IEnumerator Start()
	{
		yield return null;
		yield return new WaitForSeconds(1f);
		yield return null;
		SocialInitExtention.InitSocial(null);
		SetPresence(presenceString);
	}

	public static void SetPresence(string presString)
	{
		SocialInitExtention.InitSocial(null);
	}

	/// <summary>
	/// Translates a key through the System localization table in the dialog text language; each of
	/// the seven known keys has its own entry, and any other key, null included, uses the on_island
	/// entry.
	/// </summary>
	public static string GetSteamString(string key)
	{
		string text = " ";
		switch (key)
		{
		case "in_cave":
			text = LocalizationReference.GetMain("System").Translate("30001", Dialog.textLanguage);
			break;
		case "in_milner":
			text = LocalizationReference.GetMain("System").Translate("30002", Dialog.textLanguage);
			break;
		case "in_town":
			text = LocalizationReference.GetMain("System").Translate("30003", Dialog.textLanguage);
			break;
		case "in_woods":
			text = LocalizationReference.GetMain("System").Translate("30004", Dialog.textLanguage);
			break;
		case "on_beach":
			text = LocalizationReference.GetMain("System").Translate("30005", Dialog.textLanguage);
			break;
		case "on_ferry":
			text = LocalizationReference.GetMain("System").Translate("30006", Dialog.textLanguage);
			break;
		case "on_island":
			text = LocalizationReference.GetMain("System").Translate("30007", Dialog.textLanguage);
			break;
		default:
			text = LocalizationReference.GetMain("System").Translate("30007", Dialog.textLanguage);
			break;
		}
		return text;
	}
}
