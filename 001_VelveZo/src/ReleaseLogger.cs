/*
 * A Unity log handler that formats each log call or exception into one string and passes it to
 * onLog, which must be set first.
 */
using UnityEngine;
using System;

public class ReleaseLogger : UnityEngine.ILogHandler
{
	public Action<string> onLog;

	public void LogFormat(LogType logType, UnityEngine.Object context, string format, params object[] args)
	{
		onLog(logType.ToString() + ":" + string.Format(format, args));
	}

	public void LogException(Exception exception, UnityEngine.Object context)
	{
		onLog(exception.Message + "\n" + exception.StackTrace);
	}

}
