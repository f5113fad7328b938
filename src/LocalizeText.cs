/*
 * Translates a legacy UI Text component the same way, without a suffix. The first text seen
 * becomes the id, and the text is translated again from it on each language change.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class LocalizeText : MonoBehaviour
{
	private string originalStringID = string.Empty;

	void Awake()
	{
		LocalizationManager.Instance.OnLanguageChanged += OnLanguageChanged;
		OnLanguageChanged();
	}

	void OnDestroy()
	{
		if (LocalizationManager.Instance == null)
			return;

		LocalizationManager.Instance.OnLanguageChanged -= OnLanguageChanged;
	}

	public void OnLanguageChanged()
	{
		Text text = GetComponent<Text>();

		// Capturing once keeps the id from being overwritten by its own translation on later
		// language changes.
		if (string.IsNullOrEmpty(originalStringID))
		{
			originalStringID = text.text;
		}
		text.text = LocalizationManager.Instance.GetLocalizedString(originalStringID);
	}

	public void ReLocalize()
	{
		Text text = GetComponent<Text>();

		// Replaces the stored id with the current text before translating it.
		originalStringID = text.text;
		text.text = LocalizationManager.Instance.GetLocalizedString(originalStringID);
	}
}
