/*
 * Fills a TextMesh with the active language's text for a key and applies that language's title or
 * text font and size. The last applied language is cached, so Awake and OnEnable refresh only
 * after the option has changed. onLanguageChanged always refreshes.
 */
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class TextMeshLanguageFetcher : MonoBehaviour
{
	public bool m_isTitle = false;
	public string expression;

	private TextMesh m_textMesh;
	/// <summary>
	/// This starts as null, so the first comparison with Options.Language differs and the text is
	/// fetched once at Awake.
	/// </summary>
	private AvailableLanguage? m_language;

	void Awake()
	{
		if (m_textMesh == null)
			findTextMesh();

		if (m_language != Options.Language)
		{
			m_language = Options.Language;
			getExpressionForActiveLanguage();
		}
	}

	void OnEnable()
	{
		if (m_language != Options.Language)
		{
			m_language = Options.Language;
			getExpressionForActiveLanguage();
		}
	}

	public void onLanguageChanged()
	{
		m_language = Options.Language;
		getExpressionForActiveLanguage();
	}

	private void getExpressionForActiveLanguage()
	{
		if (m_textMesh == null)
			findTextMesh();

		if (m_textMesh != null)
		{
			// An empty key leaves the existing text untouched, but the font and size are still
			// replaced.
			if (!string.IsNullOrEmpty(expression))
				m_textMesh.text = LanguageManager.Instance.tryGetExpression(expression, true);

			if (m_isTitle)
			{
				Font l_font = (Font)Resources.Load("Fonts/" + LanguageManager.Instance.getLanguageTitleFont());
				m_textMesh.font = l_font;
				m_textMesh.renderer.material = l_font.material;
				m_textMesh.fontSize = LanguageManager.Instance.getLanguageTitleFontSize();
			}
			else
			{
				Font l_font = (Font)Resources.Load("Fonts/" + LanguageManager.Instance.getLanguageTextFont());
				m_textMesh.font = l_font;
				m_textMesh.renderer.material = l_font.material;
				m_textMesh.fontSize = LanguageManager.Instance.getLanguageTextFontSize();
			}
		}
	}

	private void findTextMesh()
	{
		m_textMesh = GetComponent<TextMesh>();
	}
}
