using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using MiniJSON;

/// <summary>
/// Save data as a MiniJSON dictionary. Values read back are converted to the type asked for, since
/// parsed JSON gives whole numbers and other numbers as whatever number type the parser chose.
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
		_data = null;
		if (!string.IsNullOrEmpty(json))
		{
			try
			{
				_data = Json.Deserialize(json) as Dictionary<string, object>;
			}
			catch (Exception)
			{
				_data = null;
			}
		}
		if (_data == null)
		{
			_data = new Dictionary<string, object>();
		}
	}

	/// <summary>
	/// Wraps the dictionary itself, so changes show in both; null gives an empty dictionary.
	/// </summary>
	public DataHelper(Dictionary<string, object> dictionary)
	{
		_data = dictionary ?? new Dictionary<string, object>();
	}

	/// <summary>
	/// Takes a parsed JSON object, any dictionary with string keys (copied) or a JSON string.
	/// Anything else gives an empty dictionary.
	/// </summary>
	public DataHelper(object parsed)
	{
		if (parsed is Dictionary<string, object>)
		{
			_data = (Dictionary<string, object>)parsed;
		}
		else if (parsed is string)
		{
			_data = new DataHelper((string)parsed)._data;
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
	/// A missing key, a null value or a value that can't be converted to T gives def.
	/// </summary>
	public T GetValue<T>(string key, T def)
	{
		object value;
		if (!_data.TryGetValue(key, out value) || value == null)
		{
			return def;
		}
		object converted;
		if (TryConvert(value, typeof(T), out converted))
		{
			return (T)converted;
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
		_data[key] = subData != null ? subData.data : null;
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
		if (_data.TryGetValue(key, out value))
		{
			if (value is List<object>)
			{
				return (List<object>)value;
			}
			if (value is IEnumerable && !(value is string) && !(value is IDictionary))
			{
				List<object> list = new List<object>();
				foreach (object item in (IEnumerable)value)
				{
					list.Add(item);
				}
				return list;
			}
		}
		return new List<object>();
	}

	/// <summary>
	/// A new list with every item that converts to T; the others are left out.
	/// </summary>
	public List<T> GetList<T>(string key)
	{
		List<T> list = new List<T>();
		foreach (object item in GetList(key))
		{
			object converted;
			if (item != null && TryConvert(item, typeof(T), out converted))
			{
				list.Add((T)converted);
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
		if (values != null)
		{
			foreach (T item in values)
			{
				list.Add(item);
			}
		}
		_data[key] = list;
	}

	public string ToJSON()
	{
		return Json.Serialize(_data);
	}

	private static bool TryConvert(object value, Type type, out object result)
	{
		result = null;
		if (type.IsInstanceOfType(value))
		{
			result = value;
			return true;
		}
		Type target = Nullable.GetUnderlyingType(type) ?? type;
		try
		{
			if (target.IsEnum)
			{
				if (value is string)
				{
					result = Enum.Parse(target, (string)value, true);
				}
				else
				{
					result = Enum.ToObject(target, Convert.ToInt64(value, CultureInfo.InvariantCulture));
				}
				return true;
			}
			if (target == typeof(string))
			{
				result = Convert.ToString(value, CultureInfo.InvariantCulture);
				return true;
			}
			if (target == typeof(bool) && value is string)
			{
				string s = ((string)value).Trim();
				double number;
				if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
				{
					result = number != 0;
				}
				else
				{
					result = bool.Parse(s);
				}
				return true;
			}
			if (target.IsPrimitive || target == typeof(decimal))
			{
				if (value is IConvertible)
				{
					if (IsIntegral(target) && !IsIntegral(value.GetType()) && !(value is bool))
					{
						// Text or fractional numbers go through double so "3.0" and 3.0 both read as 3.
						double number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
						result = Convert.ChangeType(Math.Round(number), target, CultureInfo.InvariantCulture);
					}
					else
					{
						result = Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
					}
					return true;
				}
			}
		}
		catch (Exception)
		{
		}
		return false;
	}

	private static bool IsIntegral(Type type)
	{
		return type == typeof(int) || type == typeof(long) || type == typeof(short) || type == typeof(byte)
			|| type == typeof(uint) || type == typeof(ulong) || type == typeof(ushort) || type == typeof(sbyte);
	}
}
