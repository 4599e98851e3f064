using UnityEngine;

/// <summary>
/// A text input of the 3D menus: clicking its collider gives it the focus, typed characters and Backspace edit it,
/// Return, Escape or a click elsewhere end the editing. Its text is shown in the TextMesh below it.
/// </summary>
public class TextField : MonoBehaviour
{
    private static TextField m_focusedField;

    private string m_storedString = string.Empty;
    private TextMesh m_textMesh;

    /// <summary>
    /// The text of the field.
    /// </summary>
    public string storedString
    {
        get { return m_storedString; }
        set
        {
            m_storedString = value ?? string.Empty;
            showText();
        }
    }

    private void Awake()
    {
        m_textMesh = GetComponentInChildren<TextMesh>();
        if (m_textMesh != null && m_storedString.Length == 0)
        {
            m_storedString = m_textMesh.text;
        }
    }

    private void OnDisable()
    {
        if (m_focusedField == this)
        {
            m_focusedField = null;
        }
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Mouse0))
        {
            if (mouseIsOver())
            {
                m_focusedField = this;
            }
            else if (m_focusedField == this)
            {
                m_focusedField = null;
            }
        }
        if (m_focusedField != this)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Escape))
        {
            m_focusedField = null;
            return;
        }
        string text = m_storedString;
        if (Input.GetKeyDown(KeyCode.Backspace) && text.Length > 0)
        {
            text = text.Substring(0, text.Length - 1);
        }
        foreach (char c in Input.inputString)
        {
            if (!char.IsControl(c))
            {
                text += c;
            }
        }
        if (text != m_storedString)
        {
            storedString = text;
        }
    }

    private bool mouseIsOver()
    {
        Camera camera = Camera.main;
        RaycastHit hit;
        return collider != null && camera != null
            && collider.Raycast(camera.ScreenPointToRay(Input.mousePosition), out hit, float.PositiveInfinity);
    }

    private void showText()
    {
        if (m_textMesh == null)
        {
            m_textMesh = GetComponentInChildren<TextMesh>();
        }
        if (m_textMesh != null)
        {
            m_textMesh.text = m_storedString;
        }
    }
}
