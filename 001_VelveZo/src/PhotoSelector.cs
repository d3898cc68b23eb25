using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// An item of the album's photo list. Selecting or clicking it shows its photo on the parent
/// PhotosScreen; a photo not yet taken shows the screen's not-found sprite on the item.
/// </summary>
public class PhotoSelector : MonoBehaviour, ISelectHandler, IPointerClickHandler
{
	public string photoName = "";

	void OnEnable()
	{
		PhotosScreen screen = GetComponentInParent<PhotosScreen>();
		Image image = GetComponent<Image>();
		if (screen != null && image != null && screen.notFoundSelectorSprite != null && !PolaroidManager.GetIsPhotoTaken(photoName))
		{
			image.sprite = screen.notFoundSelectorSprite;
		}
	}

	public void OnSelect(BaseEventData data)
	{
		ShowPhoto();
	}

	public void OnPointerClick(PointerEventData data)
	{
		ShowPhoto();
	}

	/// <summary>
	/// switchOK is set again so the screen loads the newly chosen photo.
	/// </summary>
	void ShowPhoto()
	{
		PhotosScreen screen = GetComponentInParent<PhotosScreen>();
		if (screen != null)
		{
			screen.ShowPhotoIfFound(photoName);
			screen.switchOK = true;
		}
	}
}
