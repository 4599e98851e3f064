/*
 * Shows the saved language in a dropdown under the same parent on wake; on click, it stores the
 * chosen language and saves the options file.
 */
using UnityEngine;

public class SetLanguage : MonoBehaviour
{
	private LanguageDropdown m_langDropDown;

	private void Awake()
	{
		m_langDropDown = transform.parent.GetComponentInChildren<LanguageDropdown>();
		m_langDropDown.SelectedID = (int)Options.Language;
	}

	public void onClickDown()
	{
		Options.Language = (AvailableLanguage)m_langDropDown.SelectedID;
		Options.saveOptionsFile();
	}
}
