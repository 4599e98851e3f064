/*
 * Shows a name-entry form centred horizontally in the lower part of the screen, and logs the local
 * player in with the typed name when OK or Return is pressed.
 */
using UnityEngine;

public class SetNameForm : MenuForm
{
    private string m_playerName;
    private LabeledTextField m_nameLTField;

    protected override void Awake()
    {
        m_nameLTField = new GameObject().AddComponent<LabeledTextField>();
        m_nameLTField.LabelText = "Player Name";
        m_nameLTField.Outlined = true;

        recalculateBounds(new Vector2(Options.CurrentResolution.width, Options.CurrentResolution.height));
        base.Awake();
    }

    /// <summary>
    /// Renders GUI.
    /// </summary>
    public override void showGui()
    {
        //Background.
        GUI.Box(m_bounds, "Play without Steam");
        
        // The field sits 5 pixels inside the box's left edge and 35 below its top, leaving room
        // for the box title.
        Rect rect = m_bounds;
        rect.x += 5;
        rect.y += 35;
        rect.width = m_bounds.width - 10;
        rect.height = 20;

        //Player name text field.
        m_nameLTField.setDimensions(rect);
        rect.y += 30;
        rect.x = m_bounds.x + m_bounds.width * .15f;
        rect.y = m_bounds.y + m_bounds.height - 5 - 30;
        rect.width = m_bounds.width * .7f;
        rect.height = 30;

        m_playerName = m_nameLTField.getText();

        if (GUI.Button(m_submitRect, "OK") ||
            Event.current.Equals(Event.KeyboardEvent("return")))
        {
            // The name is passed with an asterisk appended, so "abc" becomes "abc*".
            LocalPlayerProfile.getInstance().loginPlayer(m_playerName + "*");
        }
    }

    private void recalculateBounds(Vector2 a_screenDimensions)
    {
        // At 1920x1080 this gives a 576x324 box at (672, 648), horizontally centred and ending at
        // 90% of the screen height.
        m_bounds = new Rect(a_screenDimensions.x * .35f, a_screenDimensions.y * .6f,
            a_screenDimensions.x * .3f, a_screenDimensions.y * .3f);
    }

    private void OnResolutionChanged(Resolution a_resolution)
    {
        recalculateBounds(new Vector2(a_resolution.width, a_resolution.height));
    }
}
