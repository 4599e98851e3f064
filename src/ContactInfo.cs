/*
 * Draws a texture with two outlined text lines beside it using the immediate-mode GUI. Awake
 * builds the label style the two lines share, Start lays out the rectangles from m_position, and
 * OnGUI draws all three each frame.
 */
using UnityEngine;

public class ContactInfo : MonoBehaviour {

	public Texture2D m_texture;
	public Vector2 m_position;

	public string m_upperText;
	public string m_lowerText;

	private Texture2D m_twitterLogo;
	private Rect m_logoBounds;
	private Rect m_nnLabelBounds;
	private Rect m_ogLabelBounds;
	private GUIStyle m_twitterLabelStyle;

	void Awake()
	{
		m_twitterLabelStyle = new GUIStyle();
		m_twitterLabelStyle.fontSize = 20;
		m_twitterLabelStyle.font = (Font)Resources.Load("Fonts/VERDANA");
		m_twitterLabelStyle.normal.textColor = Color.white;
	}

	// Use this for initialization
	void Start () {
		m_logoBounds = new Rect(m_position.x, m_position.y, 100, 100);
		// Both labels sit to the right of the 100-pixel logo: the upper one starts 20 below the
		// logo's top, and the lower one 50 below it (the 20-pixel label height plus 30).
		m_nnLabelBounds = new Rect(m_logoBounds.x + m_logoBounds.width, m_logoBounds.y + 20, 300, 20);
		m_ogLabelBounds = new Rect(m_logoBounds.x + m_logoBounds.width, m_logoBounds.y + m_nnLabelBounds.height + 30, 300, 20);
	}
	
	void OnGUI()
	{
		GUI.DrawTexture(m_logoBounds, m_texture);
		GuiHelper.printWithOutline(m_nnLabelBounds, m_upperText, m_twitterLabelStyle);
		GuiHelper.printWithOutline(m_ogLabelBounds, m_lowerText, m_twitterLabelStyle);
	}
}
