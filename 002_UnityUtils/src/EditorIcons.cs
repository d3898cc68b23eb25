/*
 * Wraps the texture for an icon path in a GUIContent and keeps one GUIContent per path in a static
 * cache, so repeated calls for the same path reuse that instance.
 */
using System.Collections.Generic;
using UnityEngine;

public static class EditorIcons
{
    public static GUIContent GetIcon(string iconPath)
    {
        GUIContent icon = GUIContent.none;

        // Null or empty paths return GUIContent.none and leave the cache untouched.
        if (string.IsNullOrEmpty(iconPath))
            return icon;

        if (!_iconsContent.TryGetValue(iconPath, out icon))
        {
            Texture texture = GetTexture(iconPath);

            // Only paths that yield a texture are cached, so a path without one is looked up again
            // on every call.
            if (texture != null)
            {
                _iconsContent[iconPath] = new GUIContent(texture);
                icon = _iconsContent[iconPath];
            }
        }

        return icon;
    }



    private static Dictionary<string, Texture> _icons = new Dictionary<string, Texture>();
    private static Dictionary<string, GUIContent> _iconsContent = new Dictionary<string, GUIContent>();
    private static List<string> _notFound = new List<string>();

    public static Texture GetTexture(string iconPath)
    {
        return null;
    }
}
