using UnityEngine;

/// <summary>
/// An IMGUI drop-down: a button showing the selection; clicking it opens the list of items below it, and clicking an
/// item selects it and closes the list. One list is open at a time.
/// </summary>
public class ComboBox
{
    private static ComboBox m_openComboBox;

    private int m_selectedItemIndex;

    /// <summary>
    /// Selects an item.
    /// </summary>
    public void setSelectedItemIndex(int a_index)
    {
        m_selectedItemIndex = a_index;
    }

    /// <summary>
    /// Returns the index of the selected item.
    /// </summary>
    public int getSelectedItemIndex()
    {
        return m_selectedItemIndex;
    }

    /// <summary>
    /// Draws the drop-down in a_rect (and its open list below it) and returns the selected index.
    /// </summary>
    /// <param name="a_rect">Where the button goes; each item of the open list has its size.</param>
    /// <param name="a_buttonText">The text of the button, usually the selected item's.</param>
    /// <param name="a_items">The items.</param>
    /// <param name="a_itemStyle">The style of the list items.</param>
    public int list(Rect a_rect, string a_buttonText, GUIContent[] a_items, GUIStyle a_itemStyle)
    {
        if (GUI.Button(a_rect, a_buttonText))
        {
            m_openComboBox = m_openComboBox == this ? null : this;
        }
        if (m_openComboBox == this)
        {
            Rect itemRect = a_rect;
            for (int i = 0; i < a_items.Length; i++)
            {
                itemRect.y += a_rect.height;
                if (GUI.Button(itemRect, a_items[i], a_itemStyle))
                {
                    m_selectedItemIndex = i;
                    m_openComboBox = null;
                }
            }
        }
        return m_selectedItemIndex;
    }
}
