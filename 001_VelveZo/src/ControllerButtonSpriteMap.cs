/*
 * Picks the button sprite for a controller action to match the active InControl device. GetSprite
 * fetches the action's entry from ControllerButtonSpriteManager, then matches the device's Meta
 * text against the SpriteMap keys. With no active device, or with a device no key matches, it
 * gives the entry's generic sprite. It returns false only when the action has no entry or the
 * active device is InputDevice.Null.
 */
using System;
using System.Collections.Generic;
using InControl;
using UnityEngine;
using UnityEngine.Assertions;

public static class ControllerButtonSpriteMap
{
    /// <summary>
    /// Keys are tested with case-sensitive string.Contains on Meta, so several keys can share one
    /// sprite, as both PS4 names do here.
    /// </summary>
    private static readonly Dictionary<string, Func<ControllerSpritesEntry, Sprite>> SpriteMap
        = new Dictionary<string, Func<ControllerSpritesEntry, Sprite>>
        {
            { "XBox One",           sprites =>  sprites.xboxOneSprite },
            { "Xbox 360",           sprites =>  sprites.xbox360Sprite },
            { "DUALSHOCK",          sprites =>  sprites.ps4Sprite },
            { "PlayStation 4",      sprites =>  sprites.ps4Sprite },
            { "PlayStation 3",      sprites =>  sprites.ps3Sprite },
        };

    public static bool GetSprite(InControl.InputControlType controllerAction, out Sprite sprite)
    {
        var entry = ControllerButtonSpriteManager.GetSpritesForAction(controllerAction);

        if (entry == null)
        {
            Debug.LogError($"ControllerSpritesEntry has no entry: {controllerAction.ToString()}");
            Debug.LogError("Select null");
            sprite = null;

            return false;
        }
        
        // Fallback if it can be determined that the last button input was not a controller.
        if (InputManager.ActiveDevice == InputDevice.Null)
        {
            Debug.LogError("InputManager.ActiveDevice: Null");            
            Debug.LogError("Select genericSprite");
            sprite = entry.genericSprite;
            return false;
        }

        string metadata = InputManager.ActiveDevice.Meta;

        // The first key found in Meta wins, in the dictionary's enumeration order; for example,
        // Meta containing "Xbox 360" yields xbox360Sprite.
        foreach (var pair in SpriteMap)
        {
            if (metadata.Contains(pair.Key))
            {
                sprite = pair.Value(entry);
                return true;
            }
        }
        Debug.LogError($"ControllerButtonSpriteMap has no sprite getter for: {metadata}");
        Debug.LogError("Select genericSprite");
        sprite = entry.genericSprite;
        return true;
    }
}
