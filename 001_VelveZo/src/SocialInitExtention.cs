using System;
using UnityEngine;

/// <summary>
/// Makes the game's Steamworks platform the active one for Social. Safe to call any number of
/// times; the platform is only made once.
/// </summary>
public static class SocialInitExtention
{
	/// <summary>
	/// With a callback, the local user is also authenticated and the result passed on; with no
	/// local user the result is false.
	/// </summary>
	public static void InitSocial(Action<bool> onAuthenticated)
	{
		if (!(Social.Active is UnityEngine.SocialPlatforms.Steamworks.Steamworks))
		{
			Social.Active = new UnityEngine.SocialPlatforms.Steamworks.Steamworks();
		}

		if (onAuthenticated != null)
		{
			if (Social.Active.localUser != null)
			{
				Social.Active.Authenticate(Social.Active.localUser, onAuthenticated);
			}
			else
			{
				onAuthenticated(false);
			}
		}
	}
}
