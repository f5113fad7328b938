/*
 * Translates the text of a TextMeshProUGUI component and adds the append suffix after the
 * translation. The first text found is kept as the string id, and the text is translated again
 * from that id each time the manager reports a language change. The component subscribes in Awake
 * and unsubscribes in OnDestroy.
 */
using UnityEngine;

using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class LocalizeTMPText : MonoBehaviour
{
	[Multiline]
	public string append;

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
		TextMeshProUGUI text = GetComponent<TextMeshProUGUI>();

		// The id is captured only once, so later calls do not mistake already translated text for
		// an id.
		if (string.IsNullOrEmpty(originalStringID))
		{
			originalStringID = text.text;
		}
		text.text = LocalizationManager.Instance.GetLocalizedString(originalStringID) + append;
	}

	public void ReLocalize()
	{
		TextMeshProUGUI text = GetComponent<TextMeshProUGUI>();

		// ReLocalize takes whatever text is shown now as the new id, for use after code writes a
		// different id into the component.
		originalStringID = text.text;
		text.text = LocalizationManager.Instance.GetLocalizedString(originalStringID) + append;
	}
}
