/*
 * Database record that pairs one InControl input with its button sprite for each controller
 * family, plus generic and keyboard sprites.
 */
using InControl;
using UnityEngine;

public class ControllerSpritesEntry : DatabaseEntry
{
	public Sprite genericSprite;

	public Sprite xboxOneSprite;

	public Sprite xbox360Sprite;

	public Sprite ps4Sprite;

	public Sprite ps3Sprite;

	public Sprite keyboardSprite;

	public InputControlType inputMapping = InputControlType.Action1;
}
