using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// An item of the album's photo list. Selecting it shows its photo on the PhotosScreen above it,
/// if taken; switchOK lets the screen load the newly chosen photo.
/// </summary>
public class PhotoSelector : MonoBehaviour, ISelectHandler
{
	public string photoName = "";

	public void OnSelect(BaseEventData eventData)
	{
		PhotosScreen screen = GetComponentInParent<PhotosScreen>();
		screen.ShowPhotoIfFound(photoName);
		screen.switchOK = true;
	}
}
