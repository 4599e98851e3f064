using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The chat lines of a match, drawn with IMGUI in the window of Options.ChatWindowX/Y/Width/Height. A line stays
/// Options.ChatFadeoutDelay seconds, then fades out over Options.ChatFadeoutDuration; while the history is shown
/// (the player is typing) all lines that fit are drawn.
/// </summary>
public class ChatMessageWindow : MonoBehaviour
{
    private const int MAX_LINES = 100;

    private struct ChatLine
    {
        public string text;
        public float time;
    }

    private List<ChatLine> m_lines = new List<ChatLine>();
    private bool m_showChatHistory;
    private GUIStyle m_style = new GUIStyle();

    /// <summary>
    /// Shows all lines while true; otherwise only the recent ones, fading.
    /// </summary>
    public void setShowChatHistory(bool a_show)
    {
        m_showChatHistory = a_show;
    }

    /// <summary>
    /// Adds the line "sender: text".
    /// </summary>
    [RPC]
    public void chatMessage(string a_sender, string a_text)
    {
        m_lines.Add(new ChatLine { text = a_sender + ": " + a_text, time = Time.time });
        if (m_lines.Count > MAX_LINES)
        {
            m_lines.RemoveAt(0);
        }
    }

    private void OnGUI()
    {
        float lineHeight = Options.ChatFontSize + 6;
        int maxVisible = Mathf.Max(1, (int)(Options.ChatWindowHeight / lineHeight));
        m_style.fontSize = Options.ChatFontSize;
        m_style.wordWrap = false;

        int row = 0;
        for (int i = m_lines.Count - 1; i >= 0 && row < maxVisible; i--, row++)
        {
            float alpha = m_showChatHistory ? 1 :
                1 - (Time.time - m_lines[i].time - Options.ChatFadeoutDelay) / Mathf.Max(Options.ChatFadeoutDuration, 0.001f);
            if (alpha <= 0)
            {
                break;
            }
            Color color = Options.ChatFontColor;
            color.a *= Mathf.Clamp01(alpha);
            m_style.normal.textColor = color;

            // the newest line is at the bottom of the window, or at the top when lines are added from above
            float y = Options.ChatAddFromAbove ? Options.ChatWindowY + row * lineHeight
                : Options.ChatWindowY + Options.ChatWindowHeight - (row + 1) * lineHeight;
            GuiHelper.printWithOutline(new Rect(Options.ChatWindowX, y, Options.ChatWindowWidth, lineHeight), m_lines[i].text, m_style);
        }
    }
}
