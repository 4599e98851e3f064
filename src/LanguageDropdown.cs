using System;

/// <summary>
/// The language choice of the options menu: one button per AvailableLanguage, in the enum's order, so SelectedID is
/// (int)AvailableLanguage. SetLanguage applies the selection.
/// </summary>
public class LanguageDropdown : SingleSelectionGrid
{
    /// <summary>
    /// Creates the language buttons.
    /// </summary>
    public override void Awake()
    {
        loadLanguages();
        base.Awake();
    }

    /// <summary>
    /// The selected language as (int)AvailableLanguage; the buttons exist before the first selection.
    /// </summary>
    public override int SelectedID
    {
        get { return base.SelectedID; }
        set
        {
            loadLanguages();
            base.SelectedID = value;
        }
    }

    private void loadLanguages()
    {
        if (ButtonCount == 0)
        {
            string[] languages = Enum.GetNames(typeof(AvailableLanguage));
            ButtonCount = languages.Length;
            setButtonsText(languages);
        }
    }
}
