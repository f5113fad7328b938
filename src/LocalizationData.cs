/*
 * Stores one language's string-id-to-text table as an asset. Unity cannot serialize a dictionary,
 * so the table is flattened into two parallel key and value lists before saving and rebuilt from
 * them after loading. Lookups of an unknown id return the id itself.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections.Generic;

[CreateAssetMenu(menuName = "Scriptable Object/Localization Data")]
public class LocalizationData : ScriptableObject, ISerializationCallbackReceiver
{
	public SortedDictionary<string, string> localizedStrings = new SortedDictionary<string, string>();

	[SerializeField]
	private List<string> _keys = new List<string>();

	[SerializeField]
	private List<string> _values = new List<string>();

	// save the dictionary to lists
	public void OnBeforeSerialize()
	{
		_keys.Clear();
		_values.Clear();

		foreach (KeyValuePair<string, string> pair in localizedStrings)
		{
			_keys.Add(pair.Key);
			_values.Add(pair.Value);
		}
	}

	// load dictionary from lists
	public void OnAfterDeserialize()
	{
		localizedStrings = new SortedDictionary<string, string>();

		// Only as many pairs as the shorter list holds are restored, and Add throws if the same
		// key appears twice.
		for (int i = 0; i != Mathf.Min(_keys.Count, _values.Count); i++)
		{
			localizedStrings.Add(_keys[i], _values[i]);
		}
	}

	/// <summary>
	/// Gets a localized string
	/// </summary>
	/// <param name="ID">String identifier</param>
	/// <returns>Localized string</returns>
	public string GetLocalizedString(string ID)
	{
		// Returning the id for a missing entry makes untranslated text show its raw id instead of
		// failing.
		if (localizedStrings.ContainsKey(ID))
			return localizedStrings[ID];
		else
			return ID;
	}
}
