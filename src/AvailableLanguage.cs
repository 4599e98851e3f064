/// <summary>
/// The languages the game's texts come in: the names are the column titles of the language file
/// (Resources/Languages.txt) and the values of options.ini's Language; the order is that of the language drop-down.
/// </summary>
public enum AvailableLanguage
{
    English,
    Swedish
}
