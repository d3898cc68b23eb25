using System.Collections;
using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// Save data as a MiniJSON dictionary.
/// </summary>
public class DataHelper
{
	private Dictionary<string, object> _data;

	public Dictionary<string, object> data { get { return _data; } }

	public DataHelper()
	{
		_data = new Dictionary<string, object>();
	}

	/// <summary>
	/// Null, empty or unparsable JSON, or JSON that is not an object, gives an empty dictionary.
	/// </summary>
	public DataHelper(string json)
	{
		_data = Json.Deserialize(json) as Dictionary<string, object> ?? new Dictionary<string, object>();
	}

	/// <summary>
	/// Takes a parsed JSON object (wrapped, so changes show in both) or any dictionary with string
	/// keys (copied). Anything else gives an empty dictionary.
	/// </summary>
	public DataHelper(object parsed)
	{
		if (parsed is Dictionary<string, object>)
		{
			_data = (Dictionary<string, object>)parsed;
		}
		else
		{
			_data = new Dictionary<string, object>();
			IDictionary dictionary = parsed as IDictionary;
			if (dictionary != null)
			{
				foreach (DictionaryEntry entry in dictionary)
				{
					if (entry.Key is string)
					{
						_data[(string)entry.Key] = entry.Value;
					}
				}
			}
		}
	}

	public void SetValue<T>(string key, T value)
	{
		_data[key] = value;
	}

	/// <summary>
	/// A missing key or a value that is not a T gives def.
	/// </summary>
	public T GetValue<T>(string key, T def)
	{
		object value;
		if (_data.TryGetValue(key, out value) && value is T)
		{
			return (T)value;
		}
		return def;
	}

	/// <summary>
	/// The stored value as it is, or def when the key is missing or null.
	/// </summary>
	public object GetValue(string key, object def)
	{
		object value;
		if (!_data.TryGetValue(key, out value) || value == null)
		{
			return def;
		}
		return value;
	}

	public void SetSubData(string key, DataHelper subData)
	{
		_data[key] = subData.data;
	}

	/// <summary>
	/// Null when the key is missing or does not hold an object.
	/// </summary>
	public Dictionary<string, object> GetSubData(string key)
	{
		object value;
		if (_data.TryGetValue(key, out value))
		{
			return value as Dictionary<string, object>;
		}
		return null;
	}

	public void AddToList(string key, object item)
	{
		List<object> list = GetList(key);
		list.Add(item);
		_data[key] = list;
	}

	/// <summary>
	/// The stored list, or a new empty one when the key is missing or holds something else.
	/// </summary>
	public List<object> GetList(string key)
	{
		object value;
		if (_data.TryGetValue(key, out value) && value is List<object>)
		{
			return (List<object>)value;
		}
		return new List<object>();
	}

	/// <summary>
	/// A new list with every item that is a T; the others are left out.
	/// </summary>
	public List<T> GetList<T>(string key)
	{
		List<T> list = new List<T>();
		foreach (object item in GetList(key))
		{
			if (item is T)
			{
				list.Add((T)item);
			}
		}
		return list;
	}

	/// <summary>
	/// Stores a copy, so later changes to the given list are not saved.
	/// </summary>
	public void SetList<T>(string key, IEnumerable<T> values)
	{
		List<object> list = new List<object>();
		foreach (T item in values)
		{
			list.Add(item);
		}
		_data[key] = list;
	}

	public string ToJSON()
	{
		return Json.Serialize(_data);
	}
}
