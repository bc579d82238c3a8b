using UnityEngine;

/// <summary>
/// This script attached to the list will contain all the languages to select from.
/// Because I want to keep all fields intact, we need the script to load all texts just once at start.
/// There doesn't seem to be a way to do it without changing all the text widgets to a custom class.
/// Anyway, this script is only an example of how you can create language selection. Feel free to
/// modify it to do what you want.
/// </summary>

[RequireComponent(typeof(UIPopupList))]
[AddComponentMenu("NGUI/Interaction/Language Selection")]
public class LanguageSelection : MonoBehaviour
{
	private UIPopupList mList;

	void Awake()
	{
		mList = GetComponent<UIPopupList>();
		Refresh();
	}

	void Start()
	{
		// Choosing a language from the list changes the global localization language.
		EventDelegate.Add(mList.onChange, delegate() { Localization.language = UIPopupList.current.value; });
	}

	/// <summary>
	/// Rebuilds the list from the known languages and selects the current one; nothing happens
	/// before languages are loaded.
	/// </summary>
	public void Refresh()
	{
		if (mList != null && Localization.knownLanguages != null)
		{
			mList.Clear();

			for (int i = 0, imax = Localization.knownLanguages.Length; i < imax; ++i)
				mList.items.Add(Localization.knownLanguages[i]);

			mList.value = Localization.language;
		}
	}
}
