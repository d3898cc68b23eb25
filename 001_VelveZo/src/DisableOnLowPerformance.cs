using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Deactivates its GameObject while the low-performance setting is on. Mobile starts with it on.
/// </summary>
public class DisableOnLowPerformance : MonoBehaviour
{
	private static bool _lowPerformance = StaticScriptCommands.IsMobilePlatform();
	private static List<DisableOnLowPerformance> _all = new List<DisableOnLowPerformance>();

	private void Awake()
	{
		_all.Add(this);
		gameObject.SetActive(!_lowPerformance);
	}

	private void OnDestroy()
	{
		_all.Remove(this);
	}

	public static void UpdateAll(bool lowPerformance)
	{
		_lowPerformance = lowPerformance;
		for (int i = _all.Count - 1; i >= 0; --i)
		{
			if (_all[i] == null)
			{
				_all.RemoveAt(i);
			}
			else
			{
				_all[i].gameObject.SetActive(!lowPerformance);
			}
		}
	}
}
