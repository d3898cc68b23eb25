/*
 * Stores named game variables as Parameter objects in one asset, and keeps their defaults as a
 * Unity-serialized list of JSON strings. During play, main returns a copy instantiated from the
 * asset and registered with the save system, so play-time changes never touch the asset. Get and
 * Set find variables by name with a linear search, and Set adds any variable that is missing.
 * SaveStateToJSON and LoadStateFromJSON write and merge the current values, and ResetState
 * rebuilds them from the asset's defaults.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

[AttributeUsage(AttributeTargets.Field)]
public class GlobalVariableBoolAttribute : PropertyAttribute {}

[AttributeUsage(AttributeTargets.Field)]
public class GlobalVariableIntegerAttribute : PropertyAttribute {}

[AttributeUsage(AttributeTargets.Field)]
public class GlobalVariableStringAttribute : PropertyAttribute {}

public class GlobalVariableManager : SingletonAsset, ISerializationCallbackReceiver, ISaveable {
	private static GlobalVariableManager _main;
    private static GlobalVariableManager _runtimeMain;

	/// <summary>
	/// True once the asset reference is resolved, whether or not the runtime copy exists.
	/// </summary>
	public static bool isInit{
		get {
			return _main != null;
		}
	}

	public static GlobalVariableManager main {
		get {
			// Outside play mode the asset itself is returned, so editor edits land on the asset.
			if(!Application.isPlaying) return getMain<GlobalVariableManager>(ref _main);

			getMain<GlobalVariableManager>(ref _main);
			if(_runtimeMain == null)
			{
				// The copy is made once per play session, and it is registered for saving only at
				// that point.
				_runtimeMain = Instantiate(_main);
				SaveUtility.RegisterSaveable("GlobalVariables", _runtimeMain);
			}
			return _runtimeMain;
		}
	}

	[SerializeField, HideInInspector]
	private List<string> _serializedDefaults = new List<string>();
	private List<Parameter> _variables = new List<Parameter>();

	/// <summary>
	/// Never read; loading from JSON keeps variables that are missing from the save
	/// and adds saved ones that have no default.
	/// </summary>
	private const bool RETAIN_DISCONTINUED_VALUES = true;

	public List<string> GetVariableNameList () {
		List<string> nameList = new List<string>();
		foreach(Parameter parameter in _variables) {
			nameList.Add(parameter.name);
		}
		return nameList;
	}

	/// <summary>
	/// Keeps variables whose rawValueType accepts the given type; backwards reverses the resulting
	/// order.
	/// </summary>
	public List<string> GetVariableNameList (Type type, bool backwards = false) {
		List<string> nameList = new List<string>();
		foreach(Parameter parameter in _variables) {
			if(parameter.rawValueType.IsAssignableFrom(type)) {
				nameList.Add(parameter.name);
			}
		}
		if(backwards) {
			nameList.Reverse();
		}
		return nameList;
	}
	
	public Parameter this[string name] {
		get {
			return GetVariable(name);
		}
	}
	
	/// <summary>
	/// The first name match wins, and a missing name gives null.
	/// </summary>
	public Parameter GetVariable(string name)
	{
		foreach(Parameter parameter in _variables)
		{
			if(parameter.name == name) return parameter;
		}
		return null;
	}

	public T Get<T>(string name, T def) {
		Parameter variable = this.GetVariable(name);
		// A missing variable or a stored value of the wrong type logs an error and returns def.
		// Example: GetInt on a bool variable logs and returns 0.
		if(variable != null && variable.value.GetType().IsAssignableFrom(typeof(T))) {
			return (T)variable.value;
		}
		Debug.LogError("Error getting value of variable '" + name + "'. " + typeof(T) + " " + (variable != null ? variable.value.GetType().ToString() : ""));
		return def;
	}

	public int GetInt(string name) {
		return Get<int>(name, 0);
	}

	public float GetFloat(string name) {
		return Get<float>(name, 0f);
	}
	
	public bool GetFlag(string name) {
		return Get<bool>(name, false);
	}
	
	public string GetString(string name) {
		return Get<string>(name, "");
	}

	public void Set<T>(string name, T value) {
		Parameter variable = this.GetVariable(name);
		// An unknown name creates a variable of type T before assigning. Example: SetFlag("x",
		// true) with no "x" adds a bool variable "x".
		if(variable == null) {
			AddVariable(name, typeof(T));
			variable = this.GetVariable(name);
		} else if(!typeof(T).IsAssignableFrom(variable.rawValueType)) {
			Debug.LogError("Trying to set a parameter '" + name + "' of type '" + variable.rawValueType + "' to a value of type '" + typeof (T) + "'.");
			return;
		}
		variable.value = value;
	}
	
	public void SetInt(string name, int value) {
		Set<int>(name, value);
	}
	
	public void SetFloat(string name, float value) {
		Set<float>(name, value);
	}
	
	public void SetFlag(string name, bool value) {
		Set<bool>(name, value);
	}
	
	public void SetString(string name, string value) {
		Set<string>(name, value);
	}
	
	public void OnBeforeSerialize() {
		SaveToDefaults();
	}
	
	private void SaveToDefaults() {
		List<string> serializedVars = new List<string>();
		
		foreach(Parameter parameter in _variables) {
			serializedVars.Add(Json.Serialize(parameter.ToDict()));
		}
		
		// The list is rebuilt from the live variables on every Unity serialization.
		_serializedDefaults.Clear();
		_serializedDefaults = serializedVars;
	}

	public void OnAfterDeserialize() {
		LoadDefaults();
	}

    public void LoadDefaults () {
		_variables.Clear();
		
		foreach(string data in _serializedDefaults) {
			Parameter parameter = Parameter.CreateDefaultParameter( (Dictionary<string, object>)Json.Deserialize(data) );
			parameter.displayName = parameter.name;

			// Only the first of any duplicate names in the defaults is kept.
			if(this[parameter.name] == null) {
				_variables.Add(parameter);
			}
		}
	}

	public string SaveStateToJSON() {
		List<string> serializedVars = new List<string>();
		
		foreach(Parameter parameter in _variables) {
			serializedVars.Add(Json.Serialize(parameter.ToDict()));
		}
		
		// Double-encoded: a JSON array whose elements are themselves JSON strings of each
		// parameter's dictionary, the form LoadStateFromJSON reads.
		return Json.Serialize(serializedVars);
	}

	public void LoadStateFromJSON(string json) {
		object decodedJson = Json.Deserialize(json);
		// Null, unparsable or non-array input leaves the current variables untouched.
		if(decodedJson == null) {
			return;
		}

		List<object> rootArray = decodedJson as List<object>;
		if(rootArray == null) {
			return;
		}
			
		foreach(object obj in rootArray) {
			// Each element is cast to a string and decoded a second time, mirroring
			// SaveStateToJSON.
			Parameter parameter = Parameter.CreateDefaultParameter( (Dictionary<string, object>)Json.Deserialize( (string)obj ) );

			Parameter existingParam = this.GetVariable(parameter.name);
			// Known variables take the saved values, unknown ones are appended, and variables
			// absent from the save keep their current values.
			if(existingParam != null) {
				existingParam.LoadFromDict( (Dictionary<string, object>)Json.Deserialize( (string)obj ) );
				existingParam.displayName = existingParam.name;
			} else {
				_variables.Add(parameter);
			}
		}
	}

	public void ResetState() {
		_variables.Clear();

		// Reads the defaults from the asset (_main), not from this copy, so the runtime copy
		// resets to the asset's defaults.
		foreach(string data in _main._serializedDefaults) {
			Parameter parameter = Parameter.CreateDefaultParameter( (Dictionary<string, object>)Json.Deserialize(data) );
			parameter.displayName = parameter.name;

			if(this[parameter.name] == null) {
				_variables.Add(parameter);
			}
		}
	}


	public void AddVariable(string name, Type type) {
		// Empty names and names already in use are ignored, which keeps names unique.
		if(string.IsNullOrEmpty(name) || this[name] != null) return;

		Parameter parameter = Parameter.CreateDefaultParameter(name, type);
		parameter.displayName = name;
		_variables.Add( parameter );
	}

	public void RemoveVariable(string name) {
		if(this[name] != null) {
			_variables.Remove(this[name]);
		}
	}

	
	public void RenameVariable(string oldName, string newName) {
		// Does nothing when newName is empty, oldName is missing or newName is already taken.
		if(string.IsNullOrEmpty(newName) || this[oldName] == null || this[newName] != null) return;

		this[oldName].SetName(newName);
		
	}

}
