/*
 * Eases a displayed progress value toward the level loader's reported progress each frame and
 * writes it to the loading bar's fill amount.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadBarUtil : MonoBehaviour
{
	[SerializeField]
	private float _loadSpeed = 0.003f;

	[SerializeField]
	private float _finishLoadSpeed = 0.1f;

	[SerializeField]
	private Image _loadingBar;

	private float _actualProgress;

	public void Update()
	{
		if (LevelLoader.main == null)
		{
			return;
		}
		LevelLoader main = LevelLoader.main;
		// A fixed factor moves 0.3% of the remaining gap per frame, e.g. from 0 toward 1 the first
		// frame gives 0.003, so bar speed depends on frame rate.
		_actualProgress = Mathf.Lerp(_actualProgress, main.loadProgress, _loadSpeed);
		_loadingBar.fillAmount = _actualProgress;
		// Above 1.05 a second, faster lerp runs after the fill is written, so it shows on the next
		// frame.
		if (LevelLoader.main.loadProgress > 1.05f)
		{
			_actualProgress = Mathf.Lerp(_actualProgress, LevelLoader.main.loadProgress, _finishLoadSpeed);
		}
	}
}
