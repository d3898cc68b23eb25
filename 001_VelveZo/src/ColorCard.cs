using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A full-screen card of one colour drawn over everything, faded in and out for scene changes and
/// cutscenes. It is made on first use and kept across loads.
/// </summary>
public class ColorCard : SingletonBehaviour
{
	private static ColorCard _main;
	public static ColorCard main
	{
		get
		{
			if (_main == null)
			{
				getMain<ColorCard>(ref _main, true, true, true);
			}
			return _main;
		}
	}

	/// <summary>
	/// Raised when isFade changes.
	/// </summary>
	public static event Action ChangedFade;

	private Image _card;
	private int _fadeID = 0;
	private bool _isFading = false;
	private bool _isFade = false;

	/// <summary>
	/// True while a fade runs or the card hides any of the picture.
	/// </summary>
	public bool isFade { get { return _isFade; } }

	private void Awake()
	{
		_card = GetComponentInChildren<Image>();
		if (_card == null)
		{
			Canvas canvas = GetComponent<Canvas>();
			if (canvas == null)
			{
				canvas = gameObject.AddComponent<Canvas>();
			}
			canvas.renderMode = RenderMode.ScreenSpaceOverlay;
			canvas.sortingOrder = short.MaxValue;

			GameObject cardObject = new GameObject("Card");
			cardObject.transform.SetParent(transform, false);
			RectTransform rect = cardObject.AddComponent<RectTransform>();
			rect.anchorMin = Vector2.zero;
			rect.anchorMax = Vector2.one;
			rect.offsetMin = Vector2.zero;
			rect.offsetMax = Vector2.zero;
			_card = cardObject.AddComponent<Image>();
			_card.color = new Color(0f, 0f, 0f, 0f);
		}
		_card.enabled = _card.color.a > 0f;
		UpdateIsFade();
	}

	public static Coroutine FadeToBlack(float time)
	{
		return FadeToColor(Color.black, time);
	}

	/// <summary>
	/// Fades the card out, showing the picture again.
	/// </summary>
	public static Coroutine FadeToPicture(float time)
	{
		Color clear = main._card.color;
		clear.a = 0f;
		return main.StartFade(clear, time);
	}

	public static Coroutine FadeToColor(Color color, float time)
	{
		return main.StartFade(color, time);
	}

	/// <summary>
	/// A newer fade takes over from a running one, which then ends without touching the card.
	/// </summary>
	private Coroutine StartFade(Color target, float time)
	{
		++_fadeID;
		return StartCoroutine(_Fade(_fadeID, target, time));
	}

	/// <summary>
	/// Runs on unscaled time, so fades also finish while the game is paused. From a clear card the
	/// colour is taken at once and only the alpha fades.
	/// </summary>
	private IEnumerator _Fade(int id, Color target, float time)
	{
		Color start = _card.color;
		if (start.a <= 0f)
		{
			start = new Color(target.r, target.g, target.b, 0f);
		}

		_isFading = true;
		UpdateIsFade();

		float t = 0f;
		while (t < time)
		{
			SetColor(Color.Lerp(start, target, t / time));
			yield return null;
			if (id != _fadeID)
			{
				yield break;
			}
			t += Time.unscaledDeltaTime;
		}

		SetColor(target);
		_isFading = false;
		UpdateIsFade();
	}

	private void SetColor(Color color)
	{
		_card.color = color;
		_card.enabled = color.a > 0f;
	}

	private void UpdateIsFade()
	{
		bool isFade = _isFading || _card.color.a > 0f;
		if (isFade != _isFade)
		{
			_isFade = isFade;
			if (ChangedFade != null)
			{
				ChangedFade();
			}
		}
	}
}
