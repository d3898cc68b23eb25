/*
 * Evaluates one condition, chosen by conditionType, against a global variable. It tests a bool
 * flag, compares an int with compareValue, or compares a string with compareString. Unknown types
 * are false, and None is always true.
 */
using UnityEngine;

[System.Serializable]
public class TriggerCondition
{
	public ConditionType conditionType = ConditionType.If;

	[GlobalVariableBool]
	public string flagName = "";

	[GlobalVariableInteger]
	public string intName = "";
	public int compareValue = 0;

	[GlobalVariableString]
	public string stringName = "";
	public string compareString = "";

	public virtual bool isTrue
	{
		get
		{
			bool truth = false;
			// Example: IfLess with the int variable at 3 and compareValue 5 gives 3 < 5, which is
			// true.
			switch (conditionType)
			{
				case ConditionType.None:
					truth = true;
					break;
				case ConditionType.IfNot:
					truth = !GetFlag(flagName);
					break;
				case ConditionType.If:
					truth = GetFlag(flagName);
					break;
				case ConditionType.IfEqual:
					truth = (GetInt(intName) == compareValue);
					break;
				case ConditionType.IfNotEqual:
					truth = !(GetInt(intName) == compareValue);
					break;
				case ConditionType.IfLess:
					truth = (GetInt(intName) < compareValue);
					break;
				case ConditionType.IfGreater:
					truth = (GetInt(intName) > compareValue);
					break;
				case ConditionType.IfStringEqual:
					truth = (GetString(stringName) == compareString);
					break;
				default:
					truth = false;
					break;
			}
			return truth;
		}
	}
	/// <summary>
	/// One cached Parameter serves all three getters and is fetched again whenever the requested
	/// name differs. A type mismatch clears it, and the getter then falls back to false, 0 or an
	/// empty string.
	/// </summary>
	private Parameter _param;

	private bool GetFlag(string valName)
	{
		if (_param == null || _param.name != valName)
		{
			_param = GlobalVariableManager.main.GetVariable(valName);
			if (_param == null)
			{
				// A missing flag logs an error unless its name is empty; missing ints and strings
				// are silent.
				if (!string.IsNullOrEmpty(valName))
				{
					Debug.LogError("No variable with name '" + valName + "' was found!");
				}
			}
			else if (_param.rawValueType != typeof(bool))
			{
				_param = null;
			}
		}
		return _param != null && (bool)_param.value == true;
	}

	private int GetInt(string valName)
	{
		if (_param == null || _param.name != valName)
		{
			_param = GlobalVariableManager.main.GetVariable(valName);
			if (_param != null && _param.rawValueType != typeof(int))
			{
				_param = null;
			}
		}
		if (_param != null)
			return (int)_param.value;
		return 0;
	}

	private string GetString(string valName)
	{
		if (_param == null || _param.name != valName)
		{
			_param = GlobalVariableManager.main.GetVariable(valName);
			if (_param != null && _param.rawValueType != typeof(string))
			{
				_param = null;
			}
		}
		if (_param != null)
			return (string)_param.value;
		return "";
	}
}
