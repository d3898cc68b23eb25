/*
 * Installs a ReleaseLogger as Unity's log handler and keeps the last 50 messages. It draws them
 * newest first as IMGUI labels and survives scene loads.
 */
using UnityEngine;
using System.Collections.Generic;

public class ReleaseLoggerGUI : MonoBehaviour
{
	private const int MAX_LINES = 50;

	private ReleaseLogger _logger;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);

		DontDestroyOnLoad(this);

		_logger = new ReleaseLogger();
		_logger.onLog = AddString;
		Debug.unityLogger.logHandler = _logger;
	}

	private List<string> _lines = new List<string>(MAX_LINES);

	void OnGUI ()
	{			
		for (int i = _lines.Count - 1; i >= 0; i--)
		{
			if (_lines[i] != null)
			{
				GUILayout.Label(_lines[i]);
			}
		}
	}

	private void AddString(string str)
	{
		_lines.Add(str);

		if (_lines.Count > MAX_LINES)
		{
			// Drops the oldest line so the list never holds more than MAX_LINES.
			_lines.RemoveAt(0);
		}
	}

}
