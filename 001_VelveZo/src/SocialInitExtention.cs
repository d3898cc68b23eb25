using System;
using UnityEngine;

/// <summary>
/// Makes the game's Steamworks platform the active one for Social. Safe to call any number of
/// times; the platform is only made once.
/// </summary>
public static class SocialInitExtention
{
	public static void InitSocial(Action<bool> onAuthenticated)
	{
		if (!(Social.Active is UnityEngine.SocialPlatforms.Steamworks.Steamworks))
		{
			Social.Active = new UnityEngine.SocialPlatforms.Steamworks.Steamworks();
		}
	}
}
