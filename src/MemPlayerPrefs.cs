using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Forward but memory-only implementation of the PlayerPrefs API.
/// </summary>
public class MemPlayerPrefs : ScriptableObject
{
	/// <summary>
	/// Public singleton accessor.
	/// </summary>
	public static MemPlayerPrefs instance
	{
		get 
		{
			// Unity's overloaded equality also treats a destroyed ScriptableObject as null, so a
			// fresh, empty instance replaces it and earlier values are gone.
			if (_instance == null)
			{
				_instance = MemPlayerPrefs.CreateInstance<MemPlayerPrefs>();
			}
			return _instance; 
		}
	}

	/// <summary>
	/// Removes all data stored by this instance of <see cref="MemPlayerPrefs"/>.
	/// </summary>
	public void DeleteAll()
	{
		// Clears this instance's tables only. The instance itself stays in place.
		_floats.Clear();
		_ints.Clear();
		_int64s.Clear();
		_strings.Clear();
		_objects.Clear();
	}

	/// <summary>
	/// Removes the value with the given key..
	/// </summary>
	/// <param name="key">key</param>
	public void DeleteKey (string key)
	{
		// A key found in no table leaves everything unchanged, with no exception.
		if (_ints.ContainsKey(key)) 
		{
			_ints.Remove(key);
		}
		if (_int64s.ContainsKey(key)) 
		{
			_int64s.Remove(key);
		}
		else if (_floats.ContainsKey(key)) 
		{
			_floats.Remove(key);
		}
		else if (_strings.ContainsKey(key)) 
		{
			_strings.Remove(key);
		}
		else if (_objects.ContainsKey(key)) 
		{
			_objects.Remove(key);
		}
	}

	/// <summary>
	/// Returns the float value for the given key, or zero if the key doesn't exist.
	/// </summary>
	/// <param name="key">key</param>
	public float GetFloat (string key)
	{
		float value;
		if (_floats.TryGetValue(key, out value)) 
		{
			return value;
		}
		return 0;
	}

	/// <summary>
	/// Returns the float value for the given key, or the given value if the key doesn't exist.
	/// </summary>
	/// <param name="key">key</param>
	/// <param name="defaultValue">default value to return</param>
	public float GetFloat (string key, float defaultValue)
	{
		float value;
		if (_floats.TryGetValue(key, out value)) 
		{
			return value;
		}
		return defaultValue;
	}

	/// <summary>
	/// Returns the int value for the given key, or zero if the key doesn't exist.
	/// </summary>
	/// <param name="key">key</param>
	public int GetInt (string key)
	{
		int value;
		if (_ints.TryGetValue(key, out value)) 
		{
			return value;
		}
		return 0;
	}

	/// <summary>
	/// Returns the int value for the given key, or the given value if the key doesn't exist.
	/// </summary>
	/// <param name="key">key</param>
	/// <param name="defaultValue">default value to return</param>
	public int GetInt (string key, System.Int32 defaultValue)
	{
		int value;
		if (_ints.TryGetValue(key, out value)) 
		{
			return value;
		}
		return defaultValue;
	}

	/// <summary>
	/// Returns the Int64 value for the given key, or zero if the key doesn't exist.
	/// </summary>
	/// <param name="key">key</param>
	public System.Int64 GetInt64(string key)
	{
		System.Int64 value;
		if (_int64s.TryGetValue(key, out value)) 
		{
			return value;
		}
		return 0;
	}

	/// <summary>
	/// Returns the Int64 value for the given key, or the given value if the key doesn't exist.
	/// </summary>
	/// <param name="key">key</param>
	/// <param name="defaultValue">default value to return</param>
	public System.Int64 GetInt64(string key, System.Int64 defaultValue)
	{
		System.Int64 value;
		if (_int64s.TryGetValue(key, out value)) 
		{
			return value;
		}
		return defaultValue;
	}

	/// <summary>
	/// Returns the string for the given key, or an empty string if the key doesn't exist.
	/// </summary>
	/// <param name="key">key</param>
	public string GetString (string key)
	{
		string value;
		if (_strings.TryGetValue(key, out value)) 
		{
			// A null stored through SetString comes back as null, not as the empty string used for
			// a missing key.
			return value;
		}
		return string.Empty;
	}

	/// <summary>
	/// Returns the string for the given key, or the given value if the key doesn't exist.
	/// </summary>
	/// <param name="key">key</param>
	/// <param name="defaultValue">default value to return</param>
	public string GetString (string key, string defaultValue)
	{
		string value;
		if (_strings.TryGetValue(key, out value)) 
		{
			return value;
		}
		return defaultValue;
	}

	/// <summary>
	/// Returns the object for the given key, or null if the key doesn't exist.
	/// </summary>
	/// <param name="key">key</param>
	public object GetObject (string key)
	{
		object value;
		if (_objects.TryGetValue(key, out value)) 
		{
			return value;
		}
		return null;
	}

	/// <summary>
	/// Returns the object for the given key and attempt to cast to T, returns default otherwise.
	/// </summary>
	/// <param name="key">key</param>
	public T GetObject<T> (string key) where T : class
	{
		object value;
		if (_objects.TryGetValue(key, out value)) 
		{
			// A stored value of another type gives null, the same as a missing key, so the two
			// cases cannot be told apart here.
			return value as T;
		}
		return default(T);
	}

	/// <summary>
	/// Returns true if a value with the given key exists.
	/// </summary>
	/// <param name="key">key</param>
	public bool HasKey (string key)
	{
		// True if any type table holds the key, so a true result does not mean GetInt or GetString
		// will find a value. A key set only with SetFloat still returns zero from GetInt.
		if (_floats.ContainsKey(key))
		{
			return true;
		}

		if (_ints.ContainsKey(key))
		{
			return true;
		}

		if (_int64s.ContainsKey(key))
		{
			return true;
		}

		if (_strings.ContainsKey(key))
		{
			return true;
		}

		if (_objects.ContainsKey(key))
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Sets the float value for the given key.
	/// </summary>
	/// <param name="key">key</param>
	/// <param name="value">value to set</param>
	public void SetFloat (string key, float value)
	{
		// The ContainsKey check keeps Add from throwing on a duplicate key, so setting an existing
		// key replaces its value.
		if (_floats.ContainsKey(key))
		{
			_floats[key] = value;
		}
		else
		{
			_floats.Add(key, value);
		}
	}

	/// <summary>
	/// Sets the int value for the given key.
	/// </summary>
	/// <param name="key">key</param>
	/// <param name="value">value to set</param>
	public void SetInt (string key, int value)
	{
		if (_ints.ContainsKey(key))
		{
			_ints[key] = value;
		}
		else
		{
			_ints.Add(key, value);
		}
	}

	/// <summary>
	/// Sets the int64/long value for the given key.
	/// </summary>
	/// <param name="key">key</param>
	/// <param name="value">value to set</param>
	public void SetInt64 (string key, System.Int64 value)
	{
		if (_int64s.ContainsKey(key))
		{
			_int64s[key] = value;
		}
		else
		{
			_int64s.Add(key, value);
		}
	}

	/// <summary>
	/// Sets the string value for the given key.
	/// </summary>
	/// <param name="key">key</param>
	/// <param name="value">value to set</param>
	public void SetString (string key, string value)
	{
		if (_strings.ContainsKey(key))
		{
			_strings[key] = value;
		}
		else
		{
			_strings.Add(key, value);
		}
	}

	/// <summary>
	/// Sets the object value for the given key.
	/// </summary>
	/// <param name="key">key</param>
	/// <param name="value">value to set</param>
	public void SetObject (string key, object value)
	{
		if (_objects.ContainsKey(key))
		{
			_objects[key] = value;
		}
		else
		{
			_objects.Add(key, value);
		}
	}

	/// <summary>
	/// Only the instance built by the accessor is shared. Any other instance from CreateInstance
	/// keeps its own separate tables.
	/// </summary>
	private static MemPlayerPrefs _instance = null;

	/// <summary>
	/// Each value type has its own table, so one key can hold a float, an int and a string at the
	/// same time without one overwriting another. A null key throws ArgumentNullException from
	/// every Dictionary call here.
	/// </summary>
	Dictionary<string, float> _floats = new Dictionary<string, float>();
	Dictionary<string, int> _ints = new Dictionary<string, int>();
	Dictionary<string, System.Int64> _int64s = new Dictionary<string, System.Int64>();
	Dictionary<string, string> _strings = new Dictionary<string, string>();
	Dictionary<string, object> _objects = new Dictionary<string, object>();
}
