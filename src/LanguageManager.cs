using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gives the game's texts in the language of Options.Language. The texts come from the language file
/// Resources/Languages.txt: one expression a line, "key;English;Swedish", the first line naming the languages of the
/// columns, lines starting with "//" being comments; the rows title_font, text_font, title_font_size and text_font_size
/// set each language's fonts. When Options.Language changes, "onLanguageChanged" is sent to every GameObject.
/// </summary>
public class LanguageManager : MonoBehaviour
{
    /// <summary>
    /// Path of the language file under Resources.
    /// </summary>
    public const string LANGUAGE_FILE = "Languages";
    /// <summary>
    /// Separator of the columns in the language file.
    /// </summary>
    public const char SEPARATOR = ';';

    private static LanguageManager m_instance;

    private Dictionary<AvailableLanguage, Language> m_languages;
    private AvailableLanguage m_announcedLanguage;

    /// <summary>
    /// The manager; made, on a GameObject that is kept across levels, when first asked for.
    /// </summary>
    public static LanguageManager Instance
    {
        get
        {
            if (m_instance == null)
            {
                GameObject holder = new GameObject("LanguageManager");
                DontDestroyOnLoad(holder);
                m_instance = holder.AddComponent<LanguageManager>();
            }
            return m_instance;
        }
    }

    /// <summary>
    /// The language in force.
    /// </summary>
    public AvailableLanguage PickedLanguage
    {
        get { return Options.Language; }
    }

    void Awake()
    {
        if (m_instance == null)
            m_instance = this;
        else if (m_instance != this)
            Destroy(this);
    }

    void Update()
    {
        if (m_languages == null)
            loadLanguages();

        if (m_announcedLanguage != PickedLanguage)
        {
            m_announcedLanguage = PickedLanguage;
            foreach (GameObject target in FindObjectsOfType<GameObject>())
                target.SendMessage("onLanguageChanged", SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// The expression of the key in the language in force, the key itself if it has none there.
    /// </summary>
    public string getExpression(string a_key)
    {
        return getLanguage(PickedLanguage).getExpression(a_key);
    }

    /// <summary>
    /// The expression of the key in the language in force; if it has none there, the English one when
    /// a_fallBackToEnglish is set; else the key itself. Missing expressions are not reported.
    /// </summary>
    public string tryGetExpression(string a_key, bool a_fallBackToEnglish)
    {
        string expression = findExpression(getLanguage(PickedLanguage), a_key);
        if (expression == null && a_fallBackToEnglish)
            expression = findExpression(getLanguage(AvailableLanguage.English), a_key);
        return expression ?? a_key;
    }

    /// <summary>
    /// Name of the title font of the language in force (under Resources/Fonts/).
    /// </summary>
    public string getLanguageTitleFont()
    {
        return getLanguage(PickedLanguage).TitleFont;
    }

    /// <summary>
    /// Name of the text font of the language in force (under Resources/Fonts/).
    /// </summary>
    public string getLanguageTextFont()
    {
        return getLanguage(PickedLanguage).TextFont;
    }

    /// <summary>
    /// Font size of titles in the language in force.
    /// </summary>
    public int getLanguageTitleFontSize()
    {
        return getLanguage(PickedLanguage).TitleFontSize;
    }

    /// <summary>
    /// Font size of texts in the language in force.
    /// </summary>
    public int getLanguageTextFontSize()
    {
        return getLanguage(PickedLanguage).TextFontSize;
    }

    private static string findExpression(Language a_language, string a_key)
    {
        string expression;
        if (string.IsNullOrEmpty(a_key) || !a_language.m_expressions.TryGetValue(a_key.Trim().ToLower(), out expression))
            return null;
        return expression;
    }

    private Language getLanguage(AvailableLanguage a_language)
    {
        if (m_languages == null)
            loadLanguages();

        Language language;
        if (m_languages.TryGetValue(a_language, out language) || m_languages.TryGetValue(AvailableLanguage.English, out language))
            return language;
        return m_languages[a_language] = createLanguage(a_language.ToString());
    }

    private void loadLanguages()
    {
        m_languages = new Dictionary<AvailableLanguage, Language>();
        m_announcedLanguage = PickedLanguage;

        TextAsset file = Resources.Load<TextAsset>(LANGUAGE_FILE);
        if (file == null)
        {
            Debug.LogError("The language file Resources/" + LANGUAGE_FILE + " is missing");
            return;
        }

        string[] lines = file.text.Replace("\r", "").Split('\n');
        string[] names = lines[0].Split(SEPARATOR);
        Language[] columns = new Language[names.Length];
        for (int column = 1; column < names.Length; column++)
        {
            if (Enum.IsDefined(typeof(AvailableLanguage), names[column].Trim()))
            {
                columns[column] = new Language(names[column].Trim());
                m_languages[columns[column].m_name] = columns[column];
            }
        }

        for (int line = 1; line < lines.Length; line++)
        {
            string[] cells = lines[line].Split(SEPARATOR);
            for (int column = 1; column < cells.Length && column < columns.Length; column++)
            {
                if (columns[column] != null)
                    columns[column].addExpression(cells[0], cells[column]);
            }
        }

        foreach (Language language in m_languages.Values)
            setFonts(language);
    }

    private static Language createLanguage(string a_name)
    {
        Language language = new Language(a_name);
        setFonts(language);
        return language;
    }

    private static void setFonts(Language a_language)
    {
        int titleSize, textSize;
        int.TryParse(findExpression(a_language, "title_font_size"), out titleSize);
        int.TryParse(findExpression(a_language, "text_font_size"), out textSize);
        a_language.setTitleFont(findExpression(a_language, "title_font"));
        a_language.setTextFont(findExpression(a_language, "text_font"));
        a_language.setTitleFontSize(titleSize);
        a_language.setTextFontSize(textSize);
    }
}
