/*
 * Keeps one LocalizationData asset loaded for the chosen language and answers string lookups from
 * it. The language name is stored in PlayerPrefs and defaults to the system language name, and the
 * asset is loaded from Resources under "Localization/<name>", with the English asset as fallback.
 * SetLanguage saves the new name, reloads the asset and then raises OnLanguageChanged, so
 * listeners re-translate against the new table.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenrovan;

public class LocalizationManager : Singleton<LocalizationManager>
{
	public event Action OnLanguageChanged;

	private const string PREFS_KEY = "SelectedLanguage";

	//The loaded localization ID to string dictionary
	[SerializeField]
	private LocalizationData localizationData;

	private SortedDictionary<string, string> localizedStrings;

	/// <summary>
	/// Game Objects initializer, do not override this!
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		LoadLocalizationData();
	}

	public string GetLocalizedString(string ID)
	{
		// If neither the chosen nor the English asset loaded, the id is returned unchanged.
		if (localizationData != null)
			return localizationData.GetLocalizedString(ID);
		else
			return ID;
	}

	public void SetLanguage(string language)
	{
		// Leaving early on an unchanged language skips the reload and the event.
		if (GetLanguage() == language)
			return;

		PlayerPrefs.SetString(PREFS_KEY, language);
		LoadLocalizationData();
		if (OnLanguageChanged != null)
		{
			OnLanguageChanged();
		}
	}

	public string GetLanguage()
	{
		// The default is the SystemLanguage enum name, such as "French", which also names the
		// resource to load.
		return PlayerPrefs.GetString(PREFS_KEY, Application.systemLanguage.ToString());
	}

	private void LoadLocalizationData()
	{
		localizationData = Resources.Load("Localization/" + PlayerPrefs.GetString(PREFS_KEY, Application.systemLanguage.ToString()), typeof(LocalizationData)) as LocalizationData;

		// Fallback
		if (localizationData == null)
		{
			localizationData = Resources.Load("Localization/" + "English", typeof(LocalizationData)) as LocalizationData;
		}
	}
}
