/*
 * Looks up ControllerSpritesEntry records in a singleton database. GetSpritesForAction scans the
 * entries in order and returns the first whose inputMapping equals the action, or null when none
 * does.
 */
using UnityEngine;

public class ControllerButtonSpriteManager : SingletonDatabase<ControllerSpritesEntry>
{
	private static ControllerButtonSpriteManager _main;

	public static ControllerButtonSpriteManager main
	{
		get
		{
			return getMain(ref _main);
		}
	}

	public static ControllerSpritesEntry GetSpritesForAction(InControl.InputControlType action)
	{
		foreach (ControllerSpritesEntry entry in main._entries)
		{
			if (entry.inputMapping == action)
			{
				return entry;
			}
		}
		return null;
	}
}
