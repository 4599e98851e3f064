/*
 * Draws a label with a one-pixel black outline by drawing the text in black at four offsets, then
 * in its own color on top; without a style it builds a word-wrapping white one.
 */
using UnityEngine;

public class GuiHelper : MonoBehaviour
{
    public static Rect printWithOutline(Rect a_rect, string a_text, GUIStyle a_style = null)
    {
        Color textColor;
        if (a_style == null)
        {
            a_style = new GUIStyle();
            textColor = Color.white;
            a_style.wordWrap = true;
        }
        else
        {
            textColor = a_style.normal.textColor;
        }

        // The caller's style is changed for the outline passes and its color is restored before
        // the last pass.
        a_style.normal.textColor = Color.black;

        a_rect.x--;
        GUI.Label(a_rect, a_text, a_style);
        a_rect.x += 2;
        GUI.Label(a_rect, a_text, a_style);
        a_rect.x--;

        a_rect.y--;
        GUI.Label(a_rect, a_text, a_style);
        a_rect.y += 2;
        GUI.Label(a_rect, a_text, a_style);

        a_style.normal.textColor = textColor;
        a_rect.y--;

        GUI.Label(a_rect, a_text, a_style);

        // Also reserves a GUILayout rect sized for the text.
        return GUILayoutUtility.GetRect(new GUIContent(a_text), a_style);
    }
}
