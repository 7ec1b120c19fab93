// Stand-in for the iCloud key-value store plugin: values live in memory and are kept in the JSON file
// Application.persistentDataPath/icloud_kv.json (read at first use, written by Synchronize and DeleteAll).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

public class iCloudManager : SingletonGameObject<iCloudManager>
{
	private Dictionary<string, string> m_values;

	private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "icloud_kv.json"); } }

	private Dictionary<string, string> Values
	{
		get
		{
			if (m_values == null)
			{
				m_values = File.Exists(FilePath)
					? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
					: new Dictionary<string, string>();
			}
			return m_values;
		}
	}

	public void Synchronize() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values)); }

	public void DeleteAll()
	{
		Values.Clear();
		Synchronize();
	}

	public bool IsHasKey(string key) { return Values.ContainsKey(key); }

	public string GetString(string key)
	{
		string value;
		return Values.TryGetValue(key, out value) ? value : string.Empty;
	}

	public void SetString(string key, string value) { Values[key] = value; }

	public int GetInt(string key)
	{
		int value;
		return int.TryParse(GetString(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
	}

	public void SetInt(string key, int value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); }

	public float GetFloat(string key)
	{
		float value;
		return float.TryParse(GetString(key), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0f;
	}

	public void SetFloat(string key, float value) { Values[key] = value.ToString("R", CultureInfo.InvariantCulture); }
}
