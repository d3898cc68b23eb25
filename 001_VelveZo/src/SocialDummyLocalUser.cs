using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// A local user that is never signed in: no name, no friends, and every request fails.
/// </summary>
public class SocialDummyLocalUser : ILocalUser
{
	public string userName { get { return ""; } }
	public string id { get { return ""; } }
	public Texture2D image { get { return null; } }

	public IUserProfile[] friends { get { return new IUserProfile[0]; } }
	public bool authenticated { get { return false; } }

	public void Authenticate(Action<bool> callback)
	{
		if (callback != null)
		{
			callback(false);
		}
	}

	public void Authenticate(Action<bool, string> callback)
	{
		if (callback != null)
		{
			callback(false, "Not signed in.");
		}
	}

	public void LoadFriends(Action<bool> callback)
	{
		if (callback != null)
		{
			callback(false);
		}
	}
}
