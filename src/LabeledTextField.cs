/*
 * Draws a label beside an input field with Unity's immediate-mode GUI and returns the field's text
 * after filtering. setDimensions splits one rectangle into a label part and a field part, and
 * getText uses those rectangles, so setDimensions must run first. getText is meant to be called
 * from OnGUI each frame: it draws both controls, stores the edited text and removes every match of
 * the Regex pattern before returning it.
 */
using UnityEngine;
using System.Text.RegularExpressions;

/// <summary>
/// A 'label+textfield' UI component.
/// </summary>
public class LabeledTextField : MonoBehaviour {

    public string FieldText { get; set; }

    public string LabelText { get; set; }

    public bool Outlined { get; set; }

    public string Regex { get; set; }

    public bool HiddenText { get; set; }

    public int MaxLength { get; set; }

    private Rect m_labelRect;
    private Rect m_fieldRect;
    
    private void Awake() {
        // Starting the text as empty rather than null gives the GUI calls and Regex.Replace a real
        // string on the first frame.
        MaxLength = 255;
        FieldText = string.Empty;
    }

    public void setDimensions(Rect a_rectangle) {
        Rect labelWidth = GUILayoutUtility.GetRect(new GUIContent(LabelText), GUIStyle.none);

        m_labelRect = a_rectangle;
        m_fieldRect = a_rectangle;
        m_fieldRect.x = m_labelRect.x + labelWidth.width + 10.0f;
        // The field starts 10 past the label and gets the remaining width, floored at 30, minus
        // 10; e.g. a 200 wide rect with a 50 wide label gives 140, while a 180 wide label gives
        // 20.
        m_fieldRect.width = (a_rectangle.width - labelWidth.width < 30.0f ? 30.0f : a_rectangle.width - labelWidth.width) - 10.0f;
    }

    public string getText() {
        if(Outlined) {
            GuiHelper.printWithOutline(m_labelRect, LabelText, null);
        }
        else {
            GUI.Label(m_labelRect, LabelText);
        }

        if(HiddenText) {
            FieldText = GUI.PasswordField(m_fieldRect, FieldText, '*');
        }
        else {
            FieldText = GUI.TextArea(m_fieldRect, FieldText, MaxLength);
        }

        if(!string.IsNullOrEmpty(Regex)) {
            // Every match is deleted, so the pattern describes characters to reject; this also
            // runs on hidden text.
            FieldText = new Regex(Regex).Replace(FieldText, string.Empty);
        }

        return FieldText;
    }

}
