/*
 * Tracks which secret keys the player has found. The singleton is created lazily and registers
 * with SaveUtility under "SecretManager" the first time main is read. The keys live in a static
 * list. Saving writes them as a JSON list, and loading replaces the list. Both unlocking and
 * loading push the count to the SecretFound stat through Steamworks.SetStat.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using UnityEngine.SocialPlatforms.Steamworks;

public class SecretManager : ISaveable
{
    private static SecretManager _main = null;
    /// <summary>
    /// Used as the displayed total; UnlockSecret does not cap the list at this count.
    /// </summary>
    public const int TOTAL_SECRETS_COUNT = 12;

    public static SecretManager main
    {
        get
        {
            if (_main == null)
            {
                _main = new SecretManager();
                SaveUtility.RegisterSaveable("SecretManager", _main);
            }

            return _main;
        }
    }

    private static List<string> _collectedSecrets = new List<string>();

    public void UnlockSecret(string secretKey)
    {
        // Duplicate keys are ignored, but the stat is still sent again.
        if (_collectedSecrets.Contains(secretKey) == false)
        {
            _collectedSecrets.Add(secretKey);
        }
       
        UnityEngine.SocialPlatforms.Steamworks.Steamworks.SetStat("SecretFound", _collectedSecrets.Count);
    }

    public bool IsSecretUnlocked(string secretKey)
    {
        return _collectedSecrets.Contains(secretKey);
    }

    public int GetUnlockedSecretCount()
    {
        return _collectedSecrets.Count;
    }

    #region ISaveable Implementation

    public string SaveStateToJSON()
    {
        DataHelper settings = new DataHelper();

        settings.SetList<string>("collectedSecrets", _collectedSecrets);

        Debug.Log("Saved secrets. " + _collectedSecrets.Count);

        return Json.Serialize(settings.data);
    }

    public void LoadStateFromJSON(string json)
    {
        DataHelper settings = new DataHelper(Json.Deserialize(json));

        // The loaded list replaces the current one rather than merging, so keys unlocked before
        // loading are dropped.
        _collectedSecrets = settings.GetList<string>("collectedSecrets");

        Debug.Log("Loaded secrets. " + _collectedSecrets.Count);

        UnityEngine.SocialPlatforms.Steamworks.Steamworks.SetStat("SecretFound", _collectedSecrets.Count);
    }

    public void ResetState()
    {
        _collectedSecrets.Clear();
    }

    #endregion
}
