/*
 * Each time it is enabled, sets this object's Image to the sprite for one controller action: the
 * mapped controller sprite in Controller mode, otherwise the entry's keyboard sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using InControl;
using Oxenfree;

[RequireComponent(typeof(UnityEngine.UI.Image))]
public class ControllerButtonSprite : MonoBehaviour
{
	// Use this for initialization
	void OnEnable () {
		ChooseSprite();
	}

	public InputControlType controllerAction = InputControlType.Action1;

	void ChooseSprite()
	{
		ControllerSpritesEntry entry = ControllerButtonSpriteManager.GetSpritesForAction(controllerAction);
		if(entry != null)
		{
			Sprite result = null;
			if (ControlModeManager.main.controlMode == ControlMode.Controller)
			{
				Sprite controllerSprite = null;
				// When no mapped sprite comes back, it logs errors and falls back to the entry's
				// generic sprite. A null result leaves the current sprite in place.
				if(!ControllerButtonSpriteMap.GetSprite(controllerAction, out controllerSprite) && controllerSprite == null)
				{
					Debug.LogError("outSprite is null");
					Debug.LogError("Select genericSprite");
					controllerSprite = entry.genericSprite;
				}
				result = controllerSprite;
			}
			else
			{
				result = entry.keyboardSprite;
			}

			if (result != null)
			{
				GetComponent<Image>().sprite = result;
			}
		}
	}

}
