using UnityEngine;

/// <summary>
/// Abstract form. Only meant to be inhereted.
/// </summary>
public abstract class MenuForm : MonoBehaviour
{
	/// <summary>
	/// The height for text fields.
	/// </summary>
	protected const float TEXT_FIELD_HEIGHT = 20f;
	/// <summary>
	/// The height of one row in the GUI.
	/// </summary>
	protected const float ROW_HEIGHT = 30f;
	/// <summary>
	/// Padding between GUI elements.
	/// </summary>
	protected const float MARGIN = 5f;
	/// <summary>
	/// Button height.
	/// </summary>
	protected const float BUTTON_HEIGHT = 30f;

	// Bounds parameters used for placing elements.
	protected Rect m_bounds, m_boxRect, m_labelRect, m_submitRect, m_specialRect, m_okButtonRect, m_textFieldRect, m_cancelButtonRect;
	protected MainMenu m_mainMenu;

	/// <summary>
	/// Sets the bounds for placing the form elements.
	/// </summary>
	protected virtual void Awake()
	{
		m_boxRect = new Rect(Options.CurrentResolution.width / 2f - Options.CurrentResolution.width / 4f / 2f,
							Options.CurrentResolution.height / 2f - Options.CurrentResolution.height / 3.5f,
							Options.CurrentResolution.width / 4f,
							Options.CurrentResolution.height / 3.5f);

		m_labelRect = new Rect(m_boxRect.x + MARGIN,
							 m_boxRect.y + MARGIN,
							 (m_boxRect.width * 0.95f),
							 (m_boxRect.height * 0.45f));

		m_textFieldRect = new Rect(m_labelRect.x,
								m_labelRect.y + m_labelRect.height + MARGIN,
								m_boxRect.width - MARGIN * 2,
							  TEXT_FIELD_HEIGHT);

		m_submitRect = new Rect(m_bounds.x + (m_bounds.width / 2) - (m_bounds.width * 0.6f) / 2,
							m_bounds.y + m_bounds.height - ROW_HEIGHT - MARGIN * 4,
							m_bounds.width * 0.6f,
							BUTTON_HEIGHT);

		m_specialRect = new Rect(m_bounds.x + (m_bounds.width / 2) - (m_bounds.width * 0.6f) / 2,
			m_bounds.y + m_bounds.height - ROW_HEIGHT * 3,
			m_bounds.width * 0.6f,
			ROW_HEIGHT);

		m_okButtonRect = new Rect(
			m_boxRect.x + m_boxRect.width / 2 - 100,
			m_boxRect.y + m_boxRect.height - ROW_HEIGHT * 3,
			200,
			ROW_HEIGHT);

		m_cancelButtonRect = new Rect(
			m_boxRect.x + m_boxRect.width / 2 - 100,
			m_boxRect.y + m_boxRect.height - ROW_HEIGHT * 1.5f - MARGIN,
			200,
			ROW_HEIGHT);
	}

	/// <summary>
	/// Show the specified gui.
	/// </summary>
	public abstract void showGui();

	/// <summary>
	/// Sets the main menu that this is attached to.
	/// </summary>
	public void setMainMenu(MainMenu a_mainMenu)
	{
		m_mainMenu = a_mainMenu;
	}

	/// <summary>
	/// Show a single message.
	/// </summary>
	/// <param name="a_message">The message to show.</param>
	protected void showMessage(string a_message)
	{
		GUI.Box(m_boxRect, string.Empty);
		GUI.Label(m_labelRect, a_message);
	}

	/// <summary>
	/// Show text field with input.
	/// </summary>
	/// <param name="a_message">The field message.</param>
	/// <param name="a_value">The field value.</param>
	protected string showInputField(string a_message, string a_value)
	{
		GUI.Label(new Rect(m_labelRect.x, m_labelRect.y + TEXT_FIELD_HEIGHT, m_labelRect.width, m_labelRect.height), a_message);
		return GUI.TextField(m_textFieldRect, a_value, 120);
	}
}
