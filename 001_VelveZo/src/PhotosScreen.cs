/*
 * Shows the polaroid photo chosen by ShowPhotoIfFound. Update notices a changed target and hides
 * the photo root. While switchOK is set, it loads the prefab from Resources under Polaroids and
 * instantiates it under photoParent. After a successful show switchOK turns false, so another load
 * waits until outside code sets it again.
 */
using UnityEngine;
using UnityEngine.UI;
using Oxenfree;

public class PhotosScreen : MonoBehaviour
{
	public Animator photoRootAnimator;
	public Transform photoParent;
	public Image photoFrameSprite;

	/// <summary>
	/// Not saved with the component; Update clears it after each successful show.
	/// </summary>
	[System.NonSerialized]
	public bool switchOK = true;
	public Sprite notFoundSelectorSprite;

	string _currentPolaroidTarget = "";

	string _currentPolaroidUp = "";

	ResourceRequest _polaroidRequest;
	GameObject _currentPolaroid;

	bool _showFrame = true;

	void Update()
	{
		if (_currentPolaroidTarget != _currentPolaroidUp)
		{
			// Waits for any pending load to finish before adopting a new target.
			if (_polaroidRequest == null || _polaroidRequest.isDone)
			{
				_currentPolaroidUp = _currentPolaroidTarget;

				photoRootAnimator.SetBool("show", false);
			}
		}

		if (switchOK)
		{
			if (_polaroidRequest == null)
			{
				if (_currentPolaroid != null)
				{
					// The old photo is destroyed just before the next load starts.
					Destroy(_currentPolaroid.gameObject);
				}

				if (_polaroidRequest != null && _polaroidRequest.asset != null)
				{
					Resources.UnloadAsset(_polaroidRequest.asset);
				}

				_polaroidRequest = Resources.LoadAsync<GameObject>("Polaroids/" + _currentPolaroidUp);
			} 
			
			if (_polaroidRequest != null)
			{
				if (_polaroidRequest.isDone)
				{
					if (_polaroidRequest.asset == null)
					{
						// A missing prefab clears the request, so the next frame with switchOK
						// still set starts a new load.
						_polaroidRequest = null;
						return;
					}

					photoFrameSprite.enabled = _showFrame;

					GameObject prefab = _polaroidRequest.asset as GameObject;

					_currentPolaroid = Instantiate(prefab);
					_currentPolaroid.transform.SetParent(photoParent.transform);

					_currentPolaroid.GetComponent<RectTransform>().localPosition = Vector3.zero;
					// Stretches the photo across its parent, with offsetMin zero and offsetMax
					// one.
					_currentPolaroid.GetComponent<RectTransform>().offsetMax = Vector2.one;
					_currentPolaroid.GetComponent<RectTransform>().offsetMin = Vector2.zero;

					_currentPolaroid.transform.localScale = prefab.transform.localScale;
					_currentPolaroid.transform.localRotation = Quaternion.identity;

					photoRootAnimator.SetBool("show", true);

					_polaroidRequest = null;
					switchOK = false;
				}
			}
		}
	}

	public event MessageDelegate onResume;

	/// <summary>
	/// Photos never taken map to an empty target.
	/// </summary>
	public void ShowPhotoIfFound(string photoID)
	{
		if (PolaroidManager.GetIsPhotoTaken(photoID))
		{
			_currentPolaroidTarget = photoID;
		}
		else
		{
			_currentPolaroidTarget = "";
		}
		
	}

	public void EnableItem(string item)
	{
		ShowPhotoIfFound(item);

		if (!string.IsNullOrEmpty(item))
		{
			PhotoSelector[] photos = GetComponentsInChildren<PhotoSelector>();
			for (int i = 0; i < photos.Length; i++)
			{
				// Outside touch mode, every child selector named item is selected in turn, so the
				// last match wins.
				if (photos[i].photoName == item && ControlModeManager.main.controlMode != ControlMode.Touch)
				{
					GetComponentInParent<UnityEngine.EventSystems.EventSystem>().SetSelectedGameObject(photos[i].gameObject);
				}
			}
		}
	}

	public void ShowFrame(bool show)
	{
		_showFrame = show;
	}

	public void OnResume()
	{
		if (onResume != null)
			onResume();
	}

}
