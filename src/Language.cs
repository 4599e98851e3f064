using System;
using System.Collections.Generic;
using UnityEngine;

public class Language
{
	public readonly AvailableLanguage m_name;
	public Dictionary<string, string> m_expressions = new Dictionary<string, string>();

	public string TitleFont { get; private set; }
	public string TextFont { get; private set; }
	public int TitleFontSize { get; private set; }
	public int TextFontSize { get; private set; }

	/// <summary>
	/// Instantiates a new language object.
	/// </summary>
	/// <param name="a_name">The name of a language.</param>
	public Language(string a_name)
    {
		m_name = (AvailableLanguage)Enum.Parse(typeof(AvailableLanguage), a_name);
	}

	/// <summary>
	/// Adds a new expression to this language.
	/// Duplicates are forbidden.
	/// </summary>
	/// <param name="a_key"></param>
	/// <param name="a_value"></param>
	public void addExpression(string a_key, string a_value)
	{
		if (string.IsNullOrEmpty(a_key) || string.IsNullOrEmpty(a_value)
			|| a_key.StartsWith("//")) // A comment in the language file.
			return;

		a_key = a_key.Trim();
		a_key = a_key.ToLower();
		if (m_expressions.ContainsKey(a_key))
		{
			Debug.Log("Expression \"" + a_key + "\" already exists for language \"" + m_name + "\"");
			return;
		}

		m_expressions[a_key] = a_value;
	}

	/// <summary>
	/// Tries to get an expression from this language that the key is mapped to.
	/// </summary>
	/// <param name="a_key"></param>
	/// <returns>NULL on input error, the key on mapping error or the expression.</returns>
	public string getExpression(string a_key)
	{
		if (string.IsNullOrEmpty(a_key))
			return "NULL";

		a_key = a_key.Trim();
		a_key = a_key.ToLower();

		string result;
		if (!m_expressions.TryGetValue(a_key, out result) && string.IsNullOrEmpty(result))
		{
			Debug.Log(a_key + " had no expression in language " + m_name + "!");

			return a_key;
		}

		return result;
	}

	public void setTitleFont(string a_fontName)
	{
		if (string.IsNullOrEmpty(a_fontName))
		{
			a_fontName = "VERDANA";
		}
		TitleFont = a_fontName;
	}

	public void setTextFont(string a_fontName)
	{
		if (string.IsNullOrEmpty(a_fontName))
		{
			a_fontName = "VERDANA";
		}
		TextFont = a_fontName;
	}

	public void setTitleFontSize(int a_size)
	{
		if (a_size <= 0)
		{
			a_size = 40;
		}
		TitleFontSize = a_size;
	}

	public void setTextFontSize(int a_size)
	{
		if (a_size <= 0)
		{
			a_size = 40;
		}
		TextFontSize = a_size;
	}
}
