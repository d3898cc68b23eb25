/*
 * Loads singleton ScriptableObject assets by type name, first from Resources/SingletonAssets, then
 * from an asset bundle in StreamingAssets/AssetBundles. The result is cached in the caller's
 * static field. Bundles are kept in a static table by name, so each is loaded from file only once
 * while it stays loaded.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class SingletonAsset : ScriptableObject
{
    private static Dictionary<string, AssetBundle> _assetBundles = new Dictionary<string, AssetBundle>();

    protected static T getMain<T>(ref T staticRef) where T : SingletonAsset
    {
        return getMain<T>(ref staticRef, "");
    }

    protected static T getMain<T>(ref T staticRef, string instance)
        where T : SingletonAsset
    {
        var s_ref = staticRef;
        if (s_ref == null)
        {
            // Example: type BuildManager with instance X looks for BuildManager_X; the bundle file
            // uses the lowercased name.
            string assetName = string.IsNullOrEmpty(instance) ? typeof(T).ToString() : typeof(T).ToString() + "_" + instance;

            s_ref = Resources.Load<T>("SingletonAssets/" + assetName);

            if (s_ref == null)
            {
                // Drops table entries whose bundle Unity has since unloaded, so the bundle is
                // loaded again.
                if (_assetBundles.ContainsKey(assetName) && _assetBundles[assetName] == null)
                    _assetBundles.Remove(assetName);

                if (_assetBundles.ContainsKey(assetName))
                    s_ref = _assetBundles[assetName].LoadAsset<T>(assetName);
                else
                {
                    AssetBundle aB = AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, Path.Combine("AssetBundles", assetName.ToLower())));
                    _assetBundles.Add(assetName, aB);
                    s_ref = aB.LoadAsset<T>(assetName);
                }
            }

            staticRef = s_ref;
        }

        return s_ref;
    }
}
